using System;

namespace Bugs
{
    public class Bug : BaseBug
    {
        private Action smashed;

        public void Smashed(Action callback)
        {
            smashed = callback;
        }

        public override void Die()
        {
            // Called once, so a spawner's slot is freed once.
            smashed?.Invoke();
            smashed = null;
            base.Die();
        }
    }
}
