/*
 * Passes an activation on to the calendar controller together with this lever's index; restarting
 * does nothing.
 */
using UnityEngine;

public class MayanLever : MonoBehaviour, IActivable {
    public MayanCalendarController controller;
    public int indexIdentifier;

    public void OnActivatorEnter() {
        controller.OnLeverActivated(indexIdentifier);
    }

    public void OnActivatorRestart() {
    }
}
