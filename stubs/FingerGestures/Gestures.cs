// Stand-in for FingerGestures 3.x (William Ravaine): the gesture objects, finger list and enums that src reads; the player builds and sends them.
using System.Collections.Generic;
using UnityEngine;

public enum GestureRecognitionState { Ready, Started, InProgress, Failed, Ended, Recognized = Ended, FailedAndRetrying }

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public static class FingerGestures
{
    public class Finger
    {
        public int Index { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 PreviousPosition { get; set; }
    }

    public interface IFingerList
    {
        Finger this[int index] { get; }
        int Count { get; }
    }

    /// <summary>Settable finger list the player fills (List semantics, reference-equal fingers).</summary>
    public class FingerList : List<Finger>, IFingerList { }

    /// <summary>The fingers currently down; the player sets or fills it.</summary>
    public static IFingerList Touches { get; set; } = new FingerList();
}

public static class FingerGesturesExtensions
{
    const float Dpi = 96f; // fixed desktop screen density

    public static float Centimeters(this float valueInPixels) { return valueInPixels * 2.54f / Dpi; }
}

public class GestureRecognizer : MonoBehaviour { }

public class Gesture
{
    public Vector2 Position { get; set; }
    public Vector2 StartPosition { get; set; }
    public GestureRecognitionState State { get; set; }
    public FingerGestures.IFingerList Fingers { get; set; } = new FingerGestures.FingerList();
    public GameObject Selection { get; set; }
    public GestureRecognizer Recognizer { get; set; }
}

/// <summary>Phase follows State as in the library (Started, InProgress = Updated, Ended/Failed = Ended); setting either sets both.</summary>
public class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase
    {
        get
        {
            switch (State)
            {
                case GestureRecognitionState.Started: return ContinuousGesturePhase.Started;
                case GestureRecognitionState.InProgress: return ContinuousGesturePhase.Updated;
                case GestureRecognitionState.Ended:
                case GestureRecognitionState.Failed: return ContinuousGesturePhase.Ended;
                default: return ContinuousGesturePhase.None;
            }
        }
        set
        {
            State = value == ContinuousGesturePhase.Started ? GestureRecognitionState.Started
                : value == ContinuousGesturePhase.Updated ? GestureRecognitionState.InProgress
                : value == ContinuousGesturePhase.Ended ? GestureRecognitionState.Ended
                : GestureRecognitionState.Ready;
        }
    }
}

public class TapGesture : Gesture
{
    public int Taps { get; set; } = 1;
}

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; set; }
    public Vector2 TotalMove { get; set; }
}

public class TwistGesture : ContinuousGesture
{
    public float DeltaRotation { get; set; }
    public float TotalRotation { get; set; }
}

public class PinchGesture : ContinuousGesture
{
    public float Delta { get; set; }
    public float Gap { get; set; }
}
