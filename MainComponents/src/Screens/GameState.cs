/*
 * Possible game endings. TimeOut is -1, so Lost is 0 and Won is 1.
 */
namespace Screens
{
    public enum GameState { TimeOut = -1, Lost, Won }
}
