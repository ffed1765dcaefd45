using UnityEngine;

/// <summary>
/// Shows and hides a dialog by moving it on and off the screen; the object stays active so the
/// code can still find it by name.
/// </summary>
[System.Serializable]
public class ShowHideAI : MonoBehaviour
{
  public string State = "Hidden";

  public virtual void Show ()
  {
    State = "Shown";
    LeanTween.moveX(gameObject, 0, 0.4f, new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeOutCubic });
  }

  public virtual void Hide ()
  {
    State = "Hidden";
    LeanTween.moveX(gameObject, 20, 0.4f, new object[] { "useEstimatedTime", false, "ease", LeanTweenType.easeInQuad });
  }
}
