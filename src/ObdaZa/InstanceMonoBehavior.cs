/*
 * Component that registers its GameObject with InstanceManager in Awake, so a later object with
 * the same name is destroyed.
 */
using UnityEngine;

namespace ObdaZa
{
    public class InstanceMonoBehavior : MonoBehaviour
    {
        private void Awake()
        {
            InstanceManager.Instance.Register(gameObject);
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
