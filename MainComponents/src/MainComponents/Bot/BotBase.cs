/*
 * Declares an empty internal class whose only member is a parameterless constructor.
 */
namespace MainComponents.Bot {
    internal class BotBase {
        public BotBase() {

        }
    }
}
