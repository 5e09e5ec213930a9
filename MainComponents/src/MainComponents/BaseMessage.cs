/*
 * Packs a message's fields into an int array with a fixed layout. Slots 0 to 4 hold x, y, team,
 * time stamp and id, and any extra values follow from slot 5. The two scalar constructors always
 * build seven slots, with both extras defaulting to -1; the array form sizes itself to the extras
 * given. GetRawData prefixes the type for transport, and Update marks the message as executed.
 */
using System.Collections.Generic;

namespace MainComponents
{
    public class BaseMessage
    {
        MsgType _message;
        int[] _data;
        public int ID { get; protected set; }
        public bool Execute { get; protected set; }

        public MsgType Type
        {
            get
            {
                return _message;
            }
        }
        public int[] Data
        {
            get
            {
                // Returns the internal array itself, so writes through it change this message.
                return _data;
            }
        }
        public BaseMessage(MsgType type, Cell cell, int team, int extra_data = -1, int extra_data1 = -1,int time_stamp=0,int id=0)
        {
            Execute = false;
            _message = type;
            _data = new int[7] {cell.X, cell.Y, team,time_stamp,id, extra_data,extra_data1 };
        }
        public BaseMessage(MsgType type, Cell cell, int team, int[] extra_data,int time_stamp=0, int id = 0)
        {
            Execute = false;
            _message = type;
            // A null extra array leaves only the five fixed slots.
            if (extra_data != null) { _data = new int[5+extra_data.Length]; }
            else { _data = new int[5]; }
            _data[0] = cell.X;
            _data[1] = cell.Y;
            _data[2] = team;
            _data[3] = time_stamp;
            _data[4] = id;
            if (extra_data !=null)
            for (int i = 0; i < extra_data.Length; i++)
            {
                _data[i + 5] = extra_data[i];
            }
        }
        public BaseMessage(MsgType type, int x, int y, int team, int extra_data = -1, int extra_data1 = -1, int time_stamp = 0, int id = 0)
        {
            Execute = false;
            _message = type;
            _data = new int[7] {x, y, team,time_stamp,id, extra_data, extra_data1 };
        }
        
        public void SetTimeStamp(int time_stamp)
        {
            _data[3] = time_stamp;
        }
        /// <summary>
        /// Replaces the stored stamp with the elapsed time: stamped 1000 and called with 1250, slot
        /// 3 becomes 250. The result is meaningful only for a single call made after the stamp is
        /// set.
        /// </summary>
        public void ComputeLatency(int time_stamp)
        {
            _data[3] = time_stamp - _data[3];
        }
        public int[] GetRawData()
        {
            // The type goes in slot 0 and the data shifts up by one. A Move at (3,4) for team 1
            // from the seven-slot constructor gives [type,3,4,1,0,0,-1,-1].
            int[] raw = new int[Data.Length + 1];
            raw[0] = (int)Type;
            Data.CopyTo(raw, 1);
            return raw;
        }
        public override string ToString()
        {
            return string.Format("location:({0},{1}) team:{2} type:{3} time stamp:{4}",this._data[0], this._data[1], this._data[2], Type, this._data[3]);
        }
        public void Update()
        {
            Execute = true;
        }
    }
}
