/*
 * Carries the new-game choices from GameSettingDialog to GamePlayPage.OnGameStart.
 */
using System;

namespace Game.Five
{
    public class GameStartEventArgs : EventArgs
    {
        public bool ApplyBanRules { get; set; }

        public string PlayerName { get; set; }

        public StoneColor PlayerColor { get; set; }
    }
}
