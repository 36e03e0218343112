using UnityEngine;
using System.Collections.Generic;

// PLACEHOLDER: signatures only, replaced by the Racer work (issue 5).
public class Racer : Photon.MonoBehaviour
{
    public static List<Racer> Racers = new List<Racer>();
    public static void UpdateFocus() { }

    public bool IsAI;
    public int Type;
    public int BotID;
    public int RawLap;
    public int CurrentLap = 1;
    public int CurrentSegment;
    public float PercentComplete;
    public float FinishTime;
    public int RacePlace;
    public float ItemPower;
    public int SlidePower;

    public void SetMe(bool me) { }
}
