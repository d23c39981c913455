/*
 * A target whose health starts at maxHealth and which keeps a list of attached bugs: attach adds a
 * bug and returns the offset from it to the target, each Update sends the target's position to
 * every attached bug, and Die detaches them all, clears the list and destroys the object at the
 * end of the frame.
 */
using System.Collections.Generic;
using Bugs;
using UnityEngine;

namespace Targets
{
    public class TargetBase : Entity
    {
        public int maxHealth = 10;
        private readonly List<BaseBug> attachedBugs = new List<BaseBug>();

        public override int GetMaxHealth()
        {
            return maxHealth;
        }

        public Vector3 attach(BaseBug bug)
        {
            attachedBugs.Add(bug);
            return transform.position - bug.transform.position;
        }

        public void detach(BaseBug bug)
        {
            attachedBugs.Remove(bug);
        }

        private void Update()
        {
            foreach (var bug in attachedBugs)
            {
                bug.receiveNextLocation(transform.position);
            }
        }

        public override void Die()
        {
            foreach (var bug in attachedBugs)
            {
                bug.Detach();
            }
            attachedBugs.Clear();
            Destroy(gameObject);
        }
    }
}
