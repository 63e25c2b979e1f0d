using System.Collections.Generic;
using HonorCore.IO;
using HonorCore.Mathlib;

namespace BattleSystem
{
    /// <summary>
    /// 战斗: runs a battle scene frame by frame with its own seeded random source. Outside commands
    /// (DoCmdAction) run at the start of the next frame and are kept with that frame, so a battle
    /// built from the same data and given the same commands (GetExternalAction) ends the same way.
    /// Subclasses fill in the rules through OnBattleStart, OnBattleUpdate and OnBattleEnd.
    /// </summary>
    public abstract class Battle
    {
        private readonly BattleScene _scene;
        private readonly RandomBase _random = new RandomBase();
        private int _frame;
        private bool _isStart;
        private bool _isEnd;

        /// <summary>
        /// Commands waiting for their frame, in the order they were given.
        /// </summary>
        private readonly List<BattleCmdAction> _waitCmds = new List<BattleCmdAction>();

        /// <summary>
        /// Every command run so far, as text, in the order it ran.
        /// </summary>
        private readonly List<string> _doneCmds = new List<string>();

        /// <summary>
        /// 战斗日志 (filled while isRecordLog is set)
        /// </summary>
        public readonly List<string> logs = new List<string>();

        protected Battle(BattleScene scene)
        {
            _scene = scene;
        }

        public BattleScene Scene
        {
            get { return _scene; }
        }

        public RandomBase Random
        {
            get { return _random; }
        }

        /// <summary>
        /// Frames run so far; the first Update runs frame 1.
        /// </summary>
        public int Frame
        {
            get { return _frame; }
        }

        public bool IsStart
        {
            get { return _isStart; }
        }

        public bool IsEnd
        {
            get { return _isEnd; }
        }

        /// <summary>
        /// Starts the battle once: BattleStart is sent, then OnBattleStart runs.
        /// </summary>
        public void Start()
        {
            if (_isStart)
            {
                return;
            }
            _isStart = true;
            _scene.DispatchEvent(EBattleEvent.BattleStart, this);
            OnBattleStart();
        }

        /// <summary>
        /// Runs one frame: the scene (roles added since the last frame join it first), the
        /// commands due on this frame, then OnBattleUpdate. Does nothing before Start or after the
        /// end.
        /// </summary>
        public void Update()
        {
            if (!_isStart || _isEnd)
            {
                return;
            }
            _frame++;
            _scene.Update();
            for (int i = 0; i < _waitCmds.Count && !_isEnd; i++)
            {
                BattleCmdAction cmd = _waitCmds[i];
                if (cmd.Frame > _frame)
                {
                    continue;
                }
                _waitCmds.RemoveAt(i--);
                cmd.Frame = _frame;
                _doneCmds.Add(cmd.Write());
                cmd.OnAction(this);
            }
            if (!_isEnd)
            {
                OnBattleUpdate();
            }
        }

        /// <summary>
        /// Ends the battle once: OnBattleEnd runs, then BattleOver is sent.
        /// </summary>
        public void End()
        {
            if (_isEnd)
            {
                return;
            }
            _isEnd = true;
            OnBattleEnd();
            _scene.DispatchEvent(EBattleEvent.BattleOver, this);
        }

        /// <summary>
        /// Gives a command to the battle; it runs at the start of the next frame. Ignored once the
        /// battle has ended.
        /// </summary>
        public void DoCmdAction(BattleCmdAction cmd)
        {
            if (cmd == null || _isEnd)
            {
                return;
            }
            cmd.Frame = _frame + 1;
            _waitCmds.Add(cmd);
        }

        /// <summary>
        /// The commands run so far, as text ("frame:TypeName:data"), oldest first.
        /// </summary>
        public List<string> GetExternalActionCmds()
        {
            return new List<string>(_doneCmds);
        }

        /// <summary>
        /// Takes the commands of another battle (GetExternalActionCmds): each runs here on the
        /// frame it ran there. A null list gives nothing.
        /// </summary>
        public void GetExternalAction(List<string> cmds)
        {
            if (cmds == null)
            {
                return;
            }
            for (int i = 0; i < cmds.Count; i++)
            {
                _waitCmds.Add(BattleCmdAction.Read(cmds[i]));
            }
        }

        /// <summary>
        /// The commands run so far for the server: a short count, then each command as a string.
        /// </summary>
        public ByteBuffer GetCMD()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.writeShort((short)_doneCmds.Count);
            for (int i = 0; i < _doneCmds.Count; i++)
            {
                buffer.writeString(_doneCmds[i]);
            }
            return buffer;
        }

        /// <summary>
        /// The log as one text, one entry after another.
        /// </summary>
        public string GetLogTxt()
        {
            return string.Join("\r\n", logs);
        }

        protected virtual void OnBattleStart()
        {
        }

        protected virtual void OnBattleUpdate()
        {
        }

        protected virtual void OnBattleEnd()
        {
        }
    }
}
