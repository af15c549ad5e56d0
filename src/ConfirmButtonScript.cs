using UnityEngine;

/// <summary>An "are you sure" button.</summary>
public class ConfirmButtonScript : MonoBehaviour
{
  public void HideButton()
  {
    gameObject.SetActive(false);
  }
}
