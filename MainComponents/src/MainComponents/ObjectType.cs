/*
 * Shared enumerations for game objects, input, messaging, object state and display settings. The
 * values carry no data of their own.
 */
namespace MainComponents
{
    public enum ObjectType
    {
        None, Background, Ground, OrdinaryTower, DefenceTower, AttackTower, MagicTower, ArmoryTower, FastTower,
        BlackHole, ActiveHole, GravityField, SpeedField, ToxicField, WeakGround, ActiveWall,
        Killer, Pyramid, Mover, Bow, Mill, Projectile, Laser1D, Laser2D, Hole, Wall, Water, TargetTowerBoss,
        FireAsteroid, IceAsteroid, ToxicAsteroid, NeutronAsteroid, Checkpoint,
        SpawnLocation, RespawnLocation
    }

    public enum Orientation1D
    {
        Horizontal, Vertical, Central
    }

    /// <summary>
    /// Distinct from MainComponents.Bot.ActionType, so code that imports both namespaces must
    /// qualify the name.
    /// </summary>
    public enum ActionType { Attack, Defence, Update, Reinforcement, None };


    public enum UserInput { Mouse, GamePad, Touch, None }

    public enum MsgType
    {
        Attack, AttackBoss, Upgrade, Select, Unselect, ProjectileStraight,
        ProjectileStraight2, AsteroidFire, AsteroidIce, AsteroidToxic, Character, Move
    }

    public enum ActiveObject
    {
        None, Background, TowerOrdinary, TowerFast, TowerMagic, TowerDefence, TowerAttack, Boss1,
        Wall, Water, WallActive, Killer, Pyramid, Mover, Mill, Laser1D, Laser2D, ActiveHole, Hole, Ground, BlackHole,
        GravityFiled, SpeedFiled, ToxicFiled, WeakGround, Bow, RemoveObject, Checkpoint,
        SpawnLocation, RespawnLocation
    }
    public enum Direction { Left, Right, Top, Bottom }

    public enum ActiveObjectState { Appearing, Moving, Dying, Dead }

    public enum TowerState { Idle, Upgrading, TeamChange, Inactive };

    public enum ProjectileType { Attack, Defence, Other }

    public enum AreaStatus { Free, Occupied }

    /// <summary>
    /// Used by IPlayerInput.SetProjectilesAmount. The leading underscore is needed because C#
    /// identifiers cannot start with a digit.
    /// </summary>
    public enum ProjectilesAmount {_025, _050, _075, _100, _custom}


    /// <summary>
    /// Each name gives width x height, prefixed with an underscore for the same reason.
    /// </summary>
    public enum ScreenResolutions
    {
        _512x256, _800x600, _1024x512, _1024x768, _1280x720, _1680x945, _1920x1080, _2224x1668, _2732x2048
    }

}
