/*
 * Drives an insect-like enemy that steers toward the nearest object tagged "Target", latches onto
 * it on contact and then damages it at a fixed interval. While free, Update re-checks the target
 * through GetDirection, turns a little each frame toward it and moves forward along its local up
 * axis. Contact through a collision or a trigger calls the target's attach, which returns an
 * offset that receiveNextLocation later uses to keep the bug pinned in place. Attach and Detach
 * switch between seeking and damaging, and both restart the shared timer; Die detaches from the
 * target before destroying the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Bugs
{
    public abstract class BaseBug : Entity
    {
        /// <summary>
        /// Distance moved per second along transform.up while not attached.
        /// </summary>
        public int speed = 10;
        public int maxHealth = 1;
        public float damageTickTime = 2f;
        public int damage = 1;
        /// <summary>
        /// Odds, from 0 to 1, that GetDirection returns the exact heading to the target rather than
        /// a randomly skewed one.
        /// </summary>
        public float probabilityCorrectDirection;
        public float timeBetweenForces=.1f;
        /// <summary>
        /// Set to null on attaching, so GetDirection picks a fresh target once the bug is free
        /// again.
        /// </summary>
        private Targets.TargetBase CurrentTarget;

        public Targets.TargetBase GetCurrentTarget()
        {
            return CurrentTarget;
        }

        public override void Start()
        {
            base.Start();
            SelectNewTarget();
            ResetTimer();
        }

        public Rigidbody2D thisbody;
        private void Update()
        {
            time += Time.deltaTime;
            if (attached)
            {
                if (time >= damageTickTime)
                {
                    attachedTo.TakeDamage(damage);
                    // Subtracting keeps any overshoot, so ticks stay evenly spaced: with a 2 s
                    // tick and 2.1 s elapsed, 0.1 s carries into the next tick.
                    time -= damageTickTime;
                }
            }
            else
            {
                // Picks a new target first when the last one has died.
                GetDirection();
                
                Vector2 dirToTarget = CurrentTarget.transform.position - transform.position;
                Vector2 currentrot = transform.up;
                
                // The sign of the cross product's z tells which side the target lies on, turning
                // the unsigned angle into a signed turn.
                float sign = Mathf.Sign(Vector3.Cross(dirToTarget, currentrot).z);
                float angle = Vector2.Angle(dirToTarget, currentrot)*sign;

                // Turns by 2% of the remaining angle each frame, not scaled by deltaTime, so a
                // target 90° off gives a 1.8° turn.
                this.transform.Rotate(Vector3.forward, -angle*.02f);

                transform.position += transform.up*speed*Time.deltaTime;
            }
        }

        public void SelectNewTarget()
        {
            CurrentTarget = GetBestTarget();
        }

        /// <summary>
        /// A chance of -1 means the field's probability is used; any other value overrides it for
        /// this call.
        /// </summary>
        public Vector2 GetDirection(float chance = -1)
        {
            if (chance == -1)
            {
                chance = probabilityCorrectDirection;
            }

            if (CurrentTarget == null)
            {
                CurrentTarget = GetBestTarget();
            }

            var vect = (CurrentTarget.transform.position - entityTransform.position).normalized;

            if (CurrentTarget != null &&Random.value < chance)
            {
                return vect;
            }

            else
            {
                // The miss case skews the heading by up to 90° either way, in radians, which is
                // why RotateBy is told to skip the degree conversion.
                float angle = Random.Range(-Mathf.PI/2, Mathf.PI / 2);
                return RotateBy(vect, angle, true);
            }
        }

        static Vector2 RotateBy(Vector2 v, float a, bool bUseRadians = false)
        {
            if (!bUseRadians)
            {
                a *= Mathf.Deg2Rad;
            }
            float cs = Mathf.Cos(a);
            float sn = Mathf.Sin(a);
            // Standard 2D rotation, counterclockwise by a: rotating (1,0) by π/2 gives (0,1).
            return new Vector2(v.x * cs - v.y * sn, v.x * sn + v.y * cs);
        }

        private float time = 0;
        private void ResetTimer()
        {
            time = 0;
        }

        public Targets.TargetBase GetBestTarget()
        {
            GameObject[] targets = GameObject.FindGameObjectsWithTag("Target");
            List<Targets.TargetBase> allTargets = new List<Targets.TargetBase>();
            foreach (var target in targets)
            {
                Targets.TargetBase t = target.GetComponent<Targets.TargetBase>();
                if (t != null)
                {
                    allTargets.Add(t);
                }
            }

            if (allTargets.Count == 0)
            {
                // Callers rely on always getting a target, so an empty scene is treated as an
                // error rather than returning null.
                throw new Exception("there should be a target at all times!");
            }
            
            Targets.TargetBase closestTarget = allTargets[0];
            float closestDistance = Vector3.Distance(allTargets[0].transform.position, transform.position);
            
            // Linear scan for the nearest target; on equal distances the earlier one found is
            // kept.
            foreach (var allTarget in allTargets)
            {
                var distance = Vector3.Distance(allTarget.transform.position, transform.position);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestTarget = allTarget;
                }
            }

            return closestTarget;
        }

        private void CollisionEnter(GameObject other)
        {
            if (!attached && other.CompareTag("Target"))
            {
                var targetBase = other.GetComponent<Targets.TargetBase>();
                if (targetBase == null)
                {
                    throw new Exception("Tag Target is reserved for targets");
                }
                // The target returns the offset that receiveNextLocation subtracts, so the bug
                // stays at a fixed displacement as the target moves.
                offset = targetBase.attach(this);
                attachedTo = targetBase;
                CurrentTarget = null;
                Attach();
            }
        }
        private void OnCollisionEnter2D(Collision2D other)
        {
            CollisionEnter(other.gameObject);
        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            CollisionEnter(other.gameObject);
        }

        private bool attached = false;
        private Targets.TargetBase attachedTo;
        private Vector3 offset = Vector3.zero;

        /// <summary>
        /// Called with the target's new position; the bug follows it by keeping the stored offset.
        /// </summary>
        public void receiveNextLocation(Vector3 position)
        {
            transform.position = position - offset;
        }

        public virtual void Attach()
        {
            attached = true;
            // Restart the timer so time counted while seeking does not deal damage at once.
            ResetTimer();
        }

        public virtual void Detach()
        {
            attached = false;
            attachedTo = null;
            offset = Vector3.zero;
            ResetTimer();
        }

        public override int GetMaxHealth()
        {
            return maxHealth;
        }

        public override void Die()
        {
            if (attached)
            {
                // Lets the target drop this bug before the object is destroyed.
                attachedTo.detach(this);
            }
            Destroy(gameObject);
        }
    }
}
