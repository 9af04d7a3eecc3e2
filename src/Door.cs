/*
 * Base for player-triggered areas: trigger enters and exits by Player-tagged colliders are passed
 * to the subclass's OnAreaEnter and OnAreaExit.
 */
using UnityEngine;

public abstract class Door : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(Tags.Player))
        {
            OnAreaEnter();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(Tags.Player))
        {
            OnAreaExit();
        }
    }

    protected abstract void OnAreaEnter();
    protected abstract void OnAreaExit();
}
