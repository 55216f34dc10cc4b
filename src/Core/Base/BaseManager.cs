namespace Assets.Scripts.Core.Base
{
    /// <summary>
    /// A manager that Main inits once and drives each frame.
    /// </summary>
    public abstract class BaseManager
    {
        public virtual void Init()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Reset()
        {
        }

        public virtual void Destroy()
        {
        }
    }
}
