/*
 * Keeps hit points for subclasses: Start sets health from GetMaxHealth, and TakeDamage calls Die
 * whenever health ends at zero or below, and again on each later hit.
 */
using UnityEngine;

namespace Bugs
{
    public abstract class Entity : MonoBehaviour
    {
        public int health;
        public Transform entityTransform;

        public virtual void Start()
        {
            health = GetMaxHealth();
            entityTransform = transform;
        }

        public abstract int GetMaxHealth();

        public abstract void Die();

        public void TakeDamage(int damage)
        {
            health -= damage;
            if (health <= 0)
            {
                Die();
            }
        }
    }
}
