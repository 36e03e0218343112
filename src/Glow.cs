using UnityEngine;
using System.Collections.Generic;

// PLACEHOLDER: signatures only, replaced by the Glow work (issue 3).
public class Glow : MonoBehaviour {
    public float Alpha = 1;
    public float GoodPercent { set { } }
    public float BotAlpha(int botID) { return 1; }
    public void SetBotAlpha(int botID, float alpha) { }
    public void GenerateGeometryFromSegments(List<TrackSegment> segments) { }
}
