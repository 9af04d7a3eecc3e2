/*
 * Proximity interactions: entering an Interactable's trigger registers its Interaction with
 * InteractionController, and leaving or destroying it while inside clears it; the controller calls
 * Interact when the key is pressed. Interaction bundles prompt text, key and callback.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider), typeof(Rigidbody))]
public abstract class Interactable : MonoBehaviour
{
    [SerializeField] private string _text;
    [SerializeField] private KeyCode _key;

    private Interaction _interaction;
    private bool _isPlayerInArea;

    protected abstract void Interact();
    protected virtual void OnAreaEnter() { }
    protected virtual void OnAreaExit() { }

    protected void SetText(string text)
    {
        _text = text;
    }

    protected virtual void Awake()
    {
        // The prompt text is captured here, so SetText must run before this, as Trader does before
        // calling base.Awake.
        _interaction = new Interaction(_text, _key, Interact);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(Tags.Player))
        {
            MonoSingleton<InteractionController>.Instance.SetInteraction(_interaction);
            _isPlayerInArea = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(Tags.Player))
        {
            // Clears whatever interaction is registered, not only this one.
            MonoSingleton<InteractionController>.Instance.SetInteraction(null);
            _isPlayerInArea = false;
        }
    }

    private void OnDestroy()
    {
        // Without this, a destroyed object's prompt would stay shown and its key would still call
        // Interact.
        if (_isPlayerInArea)
        {
            MonoSingleton<InteractionController>.Instance.SetInteraction(null);
        }
    }
}


[Serializable]
public class Interaction
{
    [SerializeField] private Action _action;
                                  
    [SerializeField] private string _text;
    [SerializeField] private KeyCode _key;

    public Interaction(string text, KeyCode key, Action action)
    {
        _text = text;
        _key = key;
        _action = action;
    }

    public string Text
    {
        get => _text; 
    }

    public KeyCode Key
    {
        get => _key; 
    }

    public void Trigger()
    {
        _action.Invoke();
    }
}
