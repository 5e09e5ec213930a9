/*
 * The basic playable tower: it keeps TowerBase behaviour unchanged, marks its cell as occupied,
 * and adds an info text, a display name and cloning. The fast, magic and defence towers derive
 * from it and override the name, texture and clone methods.
 */
using System;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MainComponents
{
    public class TowerOrdinary : TowerBase
    {
        /// <summary>
        /// Type is set after the base constructor, so a subclass constructor that runs next can
        /// replace it.
        /// </summary>
        public TowerOrdinary(Cell pos, int team, int level, int energy) : base(pos, team, level, energy)
        {
            Type = ObjectType.OrdinaryTower;
        }

        public TowerOrdinary(XmlReader reader) : base(reader)
        {
            Type = ObjectType.OrdinaryTower;
        }
        
        public override AreaStatus CellStatus()
        {
            return AreaStatus.Occupied;
        }
        
        public override string GetObjectInfo()
        {
            String info = "";
            info += "ID: " + ID.ToString() + "\n";
            info += "Level: " + Level.ToString() + "\n";
            info += "Team: " + Team.ToString() + "\n";
            info += "Energy: " + Energy.ToString() + "\n";
            // A null grid position leaves the Pos line empty instead of throwing.
            info += "Pos: " + GridPosition?.ToString() + "\n";
            return info;
        }

        public override string GetObjectName()
        {
            return "Tower";
        }

        public override BaseObject Clone()
        {
            return new TowerOrdinary(GridPosition, Team, Level, Energy);
        }

        //Clone with offset
        public override BaseObject Clone(Cell pos_offset)
        {
            // Places the copy at the current grid position plus pos_offset, with the same team,
            // level and energy.
            return new TowerOrdinary(GridPosition + pos_offset, Team, Level, Energy);
        }
    }
}
