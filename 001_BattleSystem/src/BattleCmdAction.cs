using System;

namespace BattleSystem
{
    /// <summary>
    /// 战斗指令: an outside input (auto switch, skill or strategy cast) that a battle runs at the
    /// start of a frame. A command is kept as the text "frame:TypeName:data", where data is what
    /// the command's BytesWrite gives, so that the same commands can be sent to the server and
    /// replayed into another battle.
    /// </summary>
    public abstract class BattleCmdAction
    {
        private const char SEPARATOR = ':';

        /// <summary>
        /// The frame this command runs on.
        /// </summary>
        public int Frame { get; internal set; }

        /// <summary>
        /// The command's own data as text.
        /// </summary>
        protected abstract string BytesWrite();

        /// <summary>
        /// Fills the command from the text that BytesWrite gave.
        /// </summary>
        protected abstract void BytesRead(string data);

        /// <summary>
        /// Runs the command on the battle; true when it changed the battle.
        /// </summary>
        public abstract bool OnAction(Battle battle);

        /// <summary>
        /// The command as text: "frame:TypeName:data".
        /// </summary>
        public string Write()
        {
            return Frame.ToString() + SEPARATOR + GetType().Name + SEPARATOR + BytesWrite();
        }

        /// <summary>
        /// Makes the command that Write gave the text of. Throws FormatException when the text is
        /// not a command.
        /// </summary>
        public static BattleCmdAction Read(string cmd)
        {
            string[] parts = cmd == null ? null : cmd.Split(new[] { SEPARATOR }, 3);
            int frame;
            if (parts == null || parts.Length != 3 || !int.TryParse(parts[0], out frame))
            {
                throw new FormatException("battle command: " + cmd);
            }
            Type type = typeof(BattleCmdAction).Assembly.GetType(typeof(BattleCmdAction).Namespace + "." + parts[1]);
            if (type == null || type.IsAbstract || !typeof(BattleCmdAction).IsAssignableFrom(type))
            {
                throw new FormatException("battle command type: " + parts[1]);
            }
            BattleCmdAction action = (BattleCmdAction)Activator.CreateInstance(type);
            action.Frame = frame;
            action.BytesRead(parts[2]);
            return action;
        }
    }
}
