/*
 * Event payloads: a winner name, and the move an engine has chosen, which is passed in at
 * construction and can be replaced through Move. GamePlayPage reads Move when the engine reports.
 */
using System;

namespace Game.Five
{
    public class GameOverEventArgs : EventArgs
    {
        public string WinnerName { get; set; }
    }

    public class ComputerMoveEventArg : EventArgs
    {
        private IMove computerMove;

        public ComputerMoveEventArg(IMove move)
        {
            computerMove = move;
        }
        public IMove Move
        {
            get
            {
                return computerMove;
            }
            set
            {
                computerMove = value;
            }
        }
    }
}
