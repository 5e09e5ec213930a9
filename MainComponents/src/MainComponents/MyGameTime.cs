/*
 * Tracks per-update timing from the framework's GameTime. It adds each frame's milliseconds to a
 * running total and can force a fixed step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MainComponents
{
    public class MyGameTime
    {
        public int ElapsedTimeMilliseconds { get; protected set; }
        public int ElapsedTimeTotalMilliseconds { get; protected set; }
        public double ElapsedTimeTotalSeconds { get; protected set; }
        public int UpdateCounterTotal { get; protected set; }
        public int UpdateCounter { get; protected set; }
        public static bool ConstUpdateTime=false;
        int MilisecondsPerUpdate;
        
        public MyGameTime(int miliseconds_per_update = 16)
        {
            ElapsedTimeTotalMilliseconds = 0;
            UpdateCounterTotal = 0;
            UpdateCounter = 0;
            MilisecondsPerUpdate = miliseconds_per_update;
        }
        public void Update(GameTime game_time)
        {
            // Milliseconds is only the sub-second part of the frame time, while the total adds
            // TotalMilliseconds. A 1.2 s frame gives 200 here but adds 1200 to the total.
            ElapsedTimeMilliseconds = game_time.ElapsedGameTime.Milliseconds;
            // Holds the current frame's length in seconds, not a running sum.
            ElapsedTimeTotalSeconds = game_time.ElapsedGameTime.TotalSeconds;
            ElapsedTimeTotalMilliseconds += (int)game_time.ElapsedGameTime.TotalMilliseconds;
            // The static flag applies to every instance and replaces the frame's milliseconds with
            // the constructor's step, 16 by default.
            if (ConstUpdateTime)
            {
                ElapsedTimeMilliseconds = MilisecondsPerUpdate;
            }
            // UpdateCounter ends at 5 on every call, so the total grows by 5 per update.
            UpdateCounter = 1;
            UpdateCounter *= 5;

            UpdateCounterTotal += UpdateCounter;
            
        }
    }
}
