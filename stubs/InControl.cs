// Stand-in for InControl: an input device; a bot's seat is a subclass named BotDevice.
namespace InControl
{
    public class InputDevice { }
}
