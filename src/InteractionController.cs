/*
 * Holds the one interaction offered to the player, shows its prompt and runs its action when its
 * key goes down; SetText shows a message without changing the interaction.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InteractionController : MonoSingleton<InteractionController>
{
    [SerializeField] private TMP_Text _interactionText;
    private Interaction _interaction;

    public void SetInteraction(Interaction interaction)
    {
        _interaction = interaction;
        // Text "Open" with key E shows "Open (Press E)"; a null interaction or text clears the
        // prompt.
        _interactionText.text = interaction?.Text == null ? string.Empty : $"{interaction.Text} (Press {interaction.Key})";
    }

    private void Update()
    {
        if (_interaction == null) return;

        if (Input.GetKeyDown(_interaction.Key))
        {
            _interaction.Trigger();
        }
    }

    public void SetText(string text)
    {
        _interactionText.text = text;
    }

    protected override bool ShouldPersistAcrossScenes { get; } = true;
}
