// Stand-in for DOTween's enums: only the values the app names (plus the defaults the stand-in needs).
namespace DG.Tweening
{
    /// <summary>
    /// Numeric values differ from DOTween's Ease; only the names match.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        OutCubic,
        InOutCubic,
        OutQuart,
        InQuint,
        OutQuint,
        InOutSine,
        OutExpo,
        InOutExpo,
        OutCirc,
        InBack,
        OutBack,
        InOutBack,
        OutBounce,
        Flash
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum UpdateType
    {
        Normal,
        Late
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D,
        TopDown2D
    }

    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8
    }

    public enum ShakeRandomnessMode
    {
        Full
    }
}
