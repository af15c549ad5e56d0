using System;
using UnityEngine;

public enum SwipeDirection { Left, Right, Up, Down, All }

public struct SwipeData
{
  public SwipeDirection Direction;
}

/// <summary>
/// Turns a pointer press and release farther apart than minDistance into one swipe along the
/// larger axis. A handler may switch canDetect off; the next press turns it on again.
/// </summary>
public class SwipeDetector : MonoBehaviour
{
  public static bool canDetect = true;
  public static event Action<SwipeData> OnSwipe;

  public float minDistance = 50f;
  Vector3 downPosition;

  void Update()
  {
    if (Input.GetMouseButtonDown(0))
    {
      downPosition = Input.mousePosition;
      canDetect = true;
    }
    if (Input.GetMouseButtonUp(0) && canDetect)
    {
      float dx = Input.mousePosition.x - downPosition.x;
      float dy = Input.mousePosition.y - downPosition.y;
      if (Math.Max(Math.Abs(dx), Math.Abs(dy)) < minDistance) return;
      SwipeData data = new SwipeData();
      if (Math.Abs(dx) > Math.Abs(dy)) data.Direction = dx < 0 ? SwipeDirection.Left : SwipeDirection.Right;
      else data.Direction = dy < 0 ? SwipeDirection.Down : SwipeDirection.Up;
      OnSwipe?.Invoke(data);
    }
  }
}
