/*
 * Plays endless back-and-forth tweens on a UI element's RectTransform, one for each configured
 * entry: horizontal or vertical movement, uniform scale, or z rotation. start stores the sequences
 * it builds so that a later start or stop can kill them. Once stop has run, a later Awake does not
 * restart the loops.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UILoopEffect : EventSender
{
    /// <summary>
    /// Unknown entries build no loop. For moves, a is the first shift and b the travel distance.
    /// For scale and rotation, a and b are the two end values. time is the length of one leg.
    /// </summary>
    [System.Serializable]
    public class Config
    {
        public enum Type
        {
            Unknown,
            MoveX,
            MoveY,
            Scale,
            Rotate,
        }

        public Type type;
        public float a;
        public float b;
        public float time = 1.0f;
    }

    [SerializeField]
    public Config[] configs;

    private List<Sequence> sequences = new List<Sequence>();
    /// <summary>
    /// Cleared by stop and checked in Awake; start sets it again.
    /// </summary>
    private bool valid = true;


    private void Awake()
    {
        if (this.valid)
        {
            this.start();
        }
    }

    /// <summary>
    /// Move offsets are relative to the current position, so each call shifts the element by a
    /// again.
    /// </summary>
    public void start()
    {
        valid = true;
        var rt = base.GetComponent<RectTransform>();

        // Each config adds one endless two-leg loop; the full cycle takes 2 * time seconds. Loops
        // of an earlier start are killed where they stand.
        sequences.ForEach(s => s.Kill(false));
        sequences.Clear();
        for (int i = 0; i != configs.Length; ++i)
        {
            var cfg = configs[i];
            switch (cfg.type)
            {
                case Config.Type.MoveX:
                {
                    // The element is first shifted by a; from there it runs to x0 + a - b and back.
                    rt.anchoredPosition = new Vector3(rt.anchoredPosition.x + cfg.a, rt.anchoredPosition.y);
                    var seq = DOTween.Sequence()
                                .Append(rt.DOAnchorPosX(rt.anchoredPosition.x - cfg.b, cfg.time))
                                .Append(rt.DOAnchorPosX(rt.anchoredPosition.x, cfg.time)).SetLoops(-1);
                    this.sequences.Add(seq);
                    break;
                }
                case Config.Type.MoveY:
                {
                    // Same as MoveX along y; e.g. y0 = 0, a = 10, b = 20 jumps to 10, runs to -10,
                    // then back to 10.
                    rt.anchoredPosition = new Vector3(rt.anchoredPosition.x, rt.anchoredPosition.y + cfg.a);
                    var seq = DOTween.Sequence()
                                .Append(rt.DOAnchorPosY(rt.anchoredPosition.y - cfg.b, cfg.time))
                                .Append(rt.DOAnchorPosY(rt.anchoredPosition.y, cfg.time)).SetLoops(-1);
                    this.sequences.Add(seq);
                    break;
                }
                case Config.Type.Scale:
                {
                    // The scale snaps to a, then loops between b and a.
                    rt.localScale = Vector3.one * cfg.a;
                    var seq = DOTween.Sequence()
                                .Append(rt.DOScale(cfg.b, cfg.time))
                                .Append(rt.DOScale(cfg.a, cfg.time)).SetLoops(-1);
                    this.sequences.Add(seq);
                    break;
                }
                case Config.Type.Rotate:
                {
                    // The angle snaps to a on z, then loops between the b and a degree angles.
                    rt.localRotation = Quaternion.Euler(0, 0, cfg.a);
                    var seq = DOTween.Sequence()
                                .Append(rt.DORotate(new Vector3(0, 0, cfg.b), cfg.time))
                                .Append(rt.DORotate(new Vector3(0, 0, cfg.a), cfg.time)).SetLoops(-1);
                    this.sequences.Add(seq);
                    break;
                }
            }
            
        }
        
        
    }

    /// <summary>
    /// The tweens are killed without completing, so the element stays wherever the loop left it.
    /// </summary>
    public void stop()
    {
        if (this.sequences != null && this.sequences.Count > 0)
        {
            for (int i = 0; i != this.sequences.Count; ++i)
            {
                this.sequences[i].Kill(false);
            }
            this.sequences.Clear();
        }
        this.valid = false;
    }
}
