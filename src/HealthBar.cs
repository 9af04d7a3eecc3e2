/*
 * World-space health bar: Initialize stores the max and draws the starting fill, UpdateBar redraws
 * fill and color after health changes, and Update turns the bar each frame to suit the player's
 * active camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private Gradient _gradient;
    [SerializeField]
    private Image _fillBar;

    private float _max;
    private bool _isPlayer;

    public void Initialize(float current, float max, bool isPlayer)
    {
        _isPlayer = isPlayer;

        _max = max;
        // Fill is a fraction of max: 25 of 100 shows 0.25, where the gradient is sampled.
        // UpdateBar relies on the _max set here.
        _slider.value = current / _max;

        _fillBar.color = _gradient.Evaluate(_slider.normalizedValue);
    }

    void Start()
    {
        if (!_slider && !TryGetComponent(out _slider))
        {
            Debug.LogError("Failed to get slider");
        }
    }

    void Update()
    {
        if (
            MonoSingleton<PlayerController>.Instance == null 
            || MonoSingleton<PlayerController>.Instance.activeCamera == null)
        {
            return;
        }

        var heading = MonoSingleton<PlayerController>.Instance.activeCamera.transform.position - transform.position;

        if (MonoSingleton<PlayerController>.Instance.HasFlag(PlayerController.Flags.Freeroam))
        {
            heading.x = 0;
        }

        // Forward points from the camera toward the bar so it is seen front-on; in freeroam the X
        // part is dropped, so it turns only around the X axis.
        transform.rotation = Quaternion.LookRotation(heading * -1);
    }

    public void UpdateBar(float current)
    {
        _slider.value = current / _max;
        _fillBar.color = _isPlayer && MonoSingleton<PlayerController>.Instance.player.HasFlag(CombatEntity.Flags.DamageMultiplied) ? Color.magenta : _gradient.Evaluate(_slider.normalizedValue);
    }
}
