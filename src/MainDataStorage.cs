using UnityEngine;

/// <summary>The app's shared data: the test now in progress on screen.</summary>
public class MainDataStorage : MonoBehaviour
{
  public class Progress
  {
    public CompletedTests currentTest;
  }

  public static MainDataStorage self;
  public Progress progress = new Progress();

  void Awake()
  {
    self = this;
  }
}
