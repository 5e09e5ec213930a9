/*
 * Cross-cutting contracts: draw flags, path assignment for moving objects, sync data access, and
 * delegate types for finding a cell path and the objects along it.
 */
using System.Collections.Generic;
using Input;

namespace MainComponents
{
    interface IDrawObjectData
    {
        bool DrawEnergy { get; }
        bool DrawID { get; }
    }
    public interface IMovingObejct
    {
        void SetPath(List<Cell> path);
        void InitializePathGraphics();
    }
    public delegate List<BaseObject> PathObjectsDelegate(List<Cell> path);

    public delegate List<Cell> ShortestPathDelegate(Cell start_cell, Cell destination_cell);
    interface SyncDataInterface
    {
        SyncData GetSyncData();
    }
}
