/*
 * Shows the wall-down banner when a WallFall event fires. Awake registers Show by name. Show fades
 * the panel in, restarts the wall sprite animation, and fades and scales the label in. Deactivate
 * resets these and hides the object.
 */
using UnityEngine;

public class WallIsDownView : MonoBehaviour
{
    #region FIELDS
    public GameObject Wall;
    public GameObject Label;
    #endregion

    #region METHODS

    void Awake()
    {
        GameEventController.RegisterForEvent(gameObject, GameEventType.WallFall, "Show");
    }

    public void Show()
    {
        GetComponent<TweenAlpha>().Play(true);
        Wall.GetComponent<UISpriteAnimation>().Reset();

        Label.GetComponent<TweenAlpha>().Play(true);
        Label.GetComponent<TweenScale>().Play(true);
    }

    void Deactivate()
    {
        Wall.GetComponent<UISpriteAnimation>().Reset();
        Label.GetComponent<TweenAlpha>().Reset();
        Label.GetComponent<TweenScale>().Reset();
        gameObject.SetActive(false);
    }

    #endregion
}
