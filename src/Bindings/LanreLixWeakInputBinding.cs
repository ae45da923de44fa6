using FenraNo.Commands;
using System.Windows.Input;

namespace FenraNo.Bindings
{
    /// <summary>
    /// Input binding whose command is a LanreLixWeakCommand. IsAlive and CompareCommand ask that
    /// command, and both return false if Command was replaced by another type.
    /// </summary>
    public class LanreLixWeakInputBinding : InputBinding
    {
        public LanreLixWeakInputBinding(ICommand command, LanreLixKeyGesture gesture)
            : base(new LanreLixWeakCommand(command), gesture)
        {
        }

        public LanreLixWeakInputBinding(LanreLixWeakCommand command, LanreLixKeyGesture gesture)
            : base(command, gesture)
        {
        }

        public bool IsAlive()
        {
            bool alive = false;
            LanreLixWeakCommand cmd = Command as LanreLixWeakCommand;
            if (cmd != null)
            {
                alive = cmd.IsAlive();
            }

            return alive;
        }

        public bool CompareCommand(ICommand command)
        {
            bool isSame = false;
            LanreLixWeakCommand cmd = Command as LanreLixWeakCommand;
            if (cmd != null)
            {
                isSame = cmd.CompareCommand(command);
            }

            return isSame;
        }
    }
}
