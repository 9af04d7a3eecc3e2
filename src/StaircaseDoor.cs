using UnityEngine;

/// <summary>
/// Takes the player down or up the staircase when walked into.
/// </summary>
public class StaircaseDoor : Door
{
    [SerializeField] private bool _down;

    protected override void OnAreaEnter()
    {
        if (_down)
        {
            MonoSingleton<DungeonLevelManager>.Instance.StartTransitionDown();
        }
        else
        {
            MonoSingleton<DungeonLevelManager>.Instance.StartTransitionUp();
        }
    }

    protected override void OnAreaExit() { }
}
