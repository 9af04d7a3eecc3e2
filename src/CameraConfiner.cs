using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraConfiner : MonoBehaviour
{
    [SerializeField] private CinemachineConfiner _extensionComponent;
    [SerializeField] private GameObject _confinerObject;

    [SerializeField] private BoxCollider _collider;

    private void Start()
    {
        if (!_extensionComponent)
        {
            _extensionComponent = GetComponent<CinemachineConfiner>();
        }

        // Subscribed once in Start and never removed, so the handler runs on every active scene
        // change.
        SceneManager.activeSceneChanged += (current, next) =>
        {
            _confinerObject = GameObject.FindGameObjectWithTag(Tags.CameraConfiner);

            if (!_confinerObject)
            {
                Debug.LogWarning("There is no camera confiner in this scene");
                _extensionComponent.m_BoundingVolume = null;
                // The old volume is cleared and the component disabled; the handler stays
                // subscribed and runs on the next scene change, but nothing here enables the
                // component again.
                enabled = false;

                return;
            }

            if (!_confinerObject.TryGetComponent(out _collider))
            {
                Debug.LogWarning("Camera confiner does not have a collider and will not work");
                _extensionComponent.m_BoundingVolume = null;
                enabled = false;

                return;
            }

            _extensionComponent.m_BoundingVolume = _collider;
        };
    }
}
