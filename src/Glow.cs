using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The glowing overlay on a chunk that gives items. The player's alpha tints the material; each
/// bot keeps its own alpha, which only the bots read.
/// </summary>
public class Glow : MonoBehaviour {
    /// <summary>
    /// Height of the overlay above the road, along the surface normal.
    /// </summary>
    public const float Lift = 0.05f;

    private float _Alpha = 1;
    private float _GoodPercent = 1;
    private Dictionary<int, float> _BotAlphas = new Dictionary<int, float>();

    public void GenerateGeometryFromSegments(List<TrackSegment> segments)
    {
        Track.BuildSurface((MeshFilter)GetComponent(typeof(MeshFilter)), segments, Lift, false);
        UpdateColor();
    }

    public float Alpha
    {
        get { return _Alpha; }
        set
        {
            _Alpha = value;
            UpdateColor();
        }
    }

    /// <summary>
    /// 0 is bad (red), 1 is good (blue-green).
    /// </summary>
    public float GoodPercent
    {
        set
        {
            _GoodPercent = value;
            UpdateColor();
        }
    }

    public float BotAlpha(int botID)
    {
        float alpha;
        if (_BotAlphas.TryGetValue(botID, out alpha))
            return alpha;
        return 1;
    }

    public void SetBotAlpha(int botID, float alpha)
    {
        _BotAlphas[botID] = alpha;
    }

    void UpdateColor()
    {
        Color color = Color.Lerp(new Color(1, 0, 0), new Color(0, 0.6f, 1), _GoodPercent);
        color.a = _Alpha;
        renderer.material.color = color;
    }
}
