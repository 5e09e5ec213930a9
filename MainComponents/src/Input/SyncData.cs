/*
 * Holds one synchronisation record of nine integers and converts it to and from a flat int array.
 * The fixed order is Time, LaunchTime, X, Y, Team, Energy, Path, StartTower, TargetTower. The
 * constructor and GetRawData use the same order, so a record survives a round trip, and Equals
 * compares all nine values.
 */
using System;

namespace Input
{
    /// <summary>
    /// What a SyncData record holds, written in its first slot (towers write 0 there too).
    /// </summary>
    public enum SyncDataMessageType { GameObject }

    public class SyncData : IEquatable<SyncData>
    {
        public int Time { get; protected set; }
        int LaunchTime;
        int X;
        int Y;
        int Team;
        int Energy;
        int Path;
        int StartTower;
        int TargetTower;

        /// <summary>
        /// Reads the first nine entries: a shorter array throws IndexOutOfRangeException, and extra
        /// entries are ignored.
        /// </summary>
        public SyncData(int[] raw_data)
        {
            int index = 0;
            Time = raw_data[index++];
            LaunchTime = raw_data[index++];
            X = raw_data[index++];
            Y = raw_data[index++];
            Team = raw_data[index++];
            Energy = raw_data[index++];
            Path = raw_data[index++];
            StartTower = raw_data[index++];
            TargetTower = raw_data[index++];
        }

        /// <summary>
        /// Value equality over all nine fields; a null argument gives false.
        /// </summary>
        public bool Equals(SyncData other)
        {
            if (other != null &&
                Time == other.Time &&
                LaunchTime == other.LaunchTime &&
                X == other.X &&
                Y == other.Y &&
                Team == other.Team &&
                Energy == other.Energy &&
                Path == other.Path &&
                StartTower == other.StartTower &&
                TargetTower == other.TargetTower)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public int[] GetRawData()
        {
            int index = 0;
            // Always nine slots, matching the layout the constructor reads back.
            int[] raw_data = new int[9];
            raw_data[index++] = Time;
            raw_data[index++] = LaunchTime;
            raw_data[index++] = X;
            raw_data[index++] = Y;
            raw_data[index++] = Team;
            raw_data[index++] = Energy;
            raw_data[index++] = Path;
            raw_data[index++] = StartTower;
            raw_data[index++] = TargetTower;
            return raw_data;
        }
    }
}
