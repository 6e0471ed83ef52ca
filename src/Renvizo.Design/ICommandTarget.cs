/*
 * Runs a target's commands by name and reports each one's menu state.
 */
namespace Renvizo.Design
{
    public interface ICommandTarget
    {
        CommandDictionary Commands { get; }

        bool ExecuteCommand(string name, params object[] param);

        CommandState UpdateCommand(string name);
    }
}
