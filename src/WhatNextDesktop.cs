/*
 * Shows one page at a time: Show opens page 0, Next and Back move one page, clamped to the first
 * and last, and Close hides the panel; page holds the current index.
 */
using System;
using UnityEngine;

/// <summary>The what's-next panel: pages shown one at a time.</summary>
public class WhatNextDesktop : MonoBehaviour
{
  public GameObject myPanel;
  public GameObject[] pages;

  int page;

  public void Show()
  {
    myPanel.SetActive(true);
    ShowPage(0);
  }

  public void ClickedNext()
  {
    ShowPage(Math.Min(page + 1, pages.Length - 1));
  }

  public void ClickedBack()
  {
    ShowPage(Math.Max(page - 1, 0));
  }

  public void ClickedClose()
  {
    myPanel.SetActive(false);
  }

  void ShowPage(int p)
  {
    page = p;
    for (int i = 0; i < pages.Length; i++)
    {
      pages[i].SetActive(i == page);
    }
  }
}
