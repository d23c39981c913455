/*
 * Holds a segment and a heading; RandomPoint and RandomDirection use the caller's System.Random to
 * draw a point on the segment and a heading within 90 either side of it.
 */
using UnityEngine;

namespace Bugs
{
    public class SpawnLine
    {
        private Vector2 start, end;
        private int direction;

        public SpawnLine(Vector2 start, Vector2 end, int direction)
        {
            this.start = start;
            this.end = end;
            this.direction = direction;
        }

        public Vector2 RandomPoint(System.Random random)
        {
            // A draw of .25 on a line from (0,0) to (400,0) gives (100,0).
            return start + (float)random.NextDouble() * (end - start);
        }

        // The line's heading turned by up to 90 degrees either side.
        public float RandomDirection(System.Random random)
        {
            return direction + (float)random.NextDouble() * 180 - 90;
        }
    }
}
