/*
 * Keeps at most one effect instance under a given transform: Load clears the old one, instantiates
 * a prefab from Resources under Effect/, parents and scales it, and sets its layer; Clear destroys
 * it.
 */
using UnityEngine;

namespace Assets.Scripts.Core.World.RenderUI
{
    /// <summary>
    /// Holds one effect view ("Effect/name") under a transform; loading another replaces it.
    /// </summary>
    public class UIEffect
    {
        public enum EffectLayerType
        {
            UI,
            TransparentFX
        }

        private GameObject effect;
        private int renderQueue;

        public UIEffect(Transform parent)
        {
            Transform = parent;
        }

        public Transform Transform { get; private set; }

        public bool IsActive
        {
            // Reads and toggles the parent transform's object, not the effect itself.
            get { return Transform.gameObject.activeSelf; }
            set { Transform.gameObject.SetActive(value); }
        }

        public void Load(string name, EffectLayerType layer, bool loop, float scale)
        {
            Clear();
            // A missing prefab makes Resources.Load return null and Instantiate throw, after the
            // old effect was already cleared.
            effect = Object.Instantiate(Resources.Load<GameObject>("Effect/" + name));
            effect.name = name;
            effect.transform.parent = Transform;
            effect.transform.localScale = new Vector3(scale, scale, scale);
            // Unity's built-in layers: TransparentFX is 1, UI is 5.
            effect.layer = layer == EffectLayerType.UI ? 5 : 1;
        }

        public void Clear()
        {
            if (effect != null)
                Object.Destroy(effect);
            effect = null;
        }

        public void SetShaderRenderQueue(int queue)
        {
            renderQueue = queue;
        }
    }
}
