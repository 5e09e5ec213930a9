/*
 * Holds the level editor's settings, with defaults set by the constructor: the selected object,
 * tower, obstacle, mill and bow parameters, tab names, and level size. Obstacle defaults are
 * copied from Settings. ObstacleGetTeams returns the obstacle teams with -1 entries removed and
 * writes them to the console.
 */
using MainComponents;
using System;
using System.Collections.Generic;

namespace Screens
{
    public class LevelEditorState
    {
        public string ActiveObject;

        public int BackgroundInd;

        public int CheckpointDifficultyLevel;
        public int RespawnDifficultyLevel;

        public string TowerTabName;
        public int TowerTeam;
        public int TowerLevel;
        public int TowerEnergy;

        public List<int> ObstacleTeam;
        public int ObstacleSpeed;
        public int ObstacleSpeed2;
        public int ObstacleSizeX;
        public int ObstacleSizeY;
        public int ObstacleSizeZ;
        public int ObstacleActivityTimer;
        public int ObstacleDelayTimer;
        public int ObstacleInitIndex;

        public int MillBladesNb;
        public int MillBladeLength;
        public int MillElemsPerBlade;
        public int MillOrientation;
        public int MillDirection;
        public int MillRotationAx;
        public int MillOrientationAx;
        public int MillUseCenter;
        public int MillSkipBlades;

        public List<Direction[]> BowDirection;
        public int BowEnergy;
        public int BowAcceleration;

        public string MapTabName;
        public int MapResizeIndex;

        public string LevelSizeTabName;
        public int LevelRows;
        public int LevelCols;
        public int LevelIndex;

        public LevelEditorState()
        {
            // The second assignment wins, so a new state starts with "obstacle wall" selected.
            this.ActiveObject = "select object";

            this.ActiveObject = "obstacle wall";
            this.BackgroundInd = 0;

            this.CheckpointDifficultyLevel = 0;
            this.RespawnDifficultyLevel = 0;

            this.TowerTabName = "tower params";
            this.TowerTeam = 0;
            this.TowerLevel = 1;
            this.TowerEnergy = 5;

            // Team 0 is selected by default; ObstacleGetTeams drops any -1 entries.
            this.ObstacleTeam = new List<int>(){ 0 };
            this.ObstacleSpeed = Settings.ObstacleSpeed;
            this.ObstacleSpeed2=Settings.ObstacleSpeed;
            this.ObstacleSizeX = Settings.ObstacleSizeX;
            this.ObstacleSizeY = Settings.ObstacleSizeY;
            this.ObstacleSizeZ = Settings.ObstacleSizeZ;
            this.ObstacleActivityTimer = Settings.ObstacleActivityTime;
            this.ObstacleDelayTimer = Settings.ObstacleDelayTime;
            this.ObstacleInitIndex = Settings.ObstacleInitIndex;

            this.MillBladesNb = 1;
            this.MillBladeLength = 3;
            this.MillElemsPerBlade = 3;
            this.MillOrientation = 0;
            this.MillDirection = 1;
            this.MillRotationAx = 0;
            this.MillOrientationAx = 0;
            this.MillUseCenter = 1;
            this.MillSkipBlades = 1;

            // Four direction slots: the first holds one Direction with the enum's default value,
            // and the other three are empty.
            this.BowDirection = new List<Direction[]>();
            for(int i=0; i< 4; ++i)
            {
                if(i==0)
                {
                    this.BowDirection.Add(new Direction[1]);
                }
                else
                {
                    this.BowDirection.Add(new Direction[0]);
                }
                
            }
            this.BowEnergy = 1;
            this.BowAcceleration = 1;

            this.MapTabName = "map params";
            this.MapResizeIndex = 1;

            this.LevelSizeTabName = "level size";
            // Default level is 16 columns by 4 rows, starting at level index 1.
            this.LevelCols = 16;
            this.LevelRows = 4;
            this.LevelIndex = 1;

        }

        /// <summary>
        /// For example, ObstacleTeam {0, -1, 2} returns [0, 2] and prints " 0 2". An empty list
        /// returns an empty array and prints a blank line.
        /// </summary>
        public int[] ObstacleGetTeams()
        {
            List<int> teams = new List<int>();
            foreach(int t in this.ObstacleTeam)
            {
                if(t!= -1)
                {
                    teams.Add(t);
                }
            }

            foreach(int t in teams)
            {
                Console.Write(" "+t.ToString());
            }
            Console.WriteLine("");
            return teams.ToArray();
        }


    }
}
