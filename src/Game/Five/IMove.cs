/*
 * Defines the move records kept in ChessBoard's move list and the rectangle that tracks where
 * stones lie. DropStoneMove carries a cell and, once its Color is set, an image positioned from
 * ChessBoard.XP and YP; the other move types carry nothing or a pattern. EffectArea holds
 * cell-index bounds that ChessBoard widens with each stone and copies onto that stone's move.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Game.Five
{
    /// <summary>
    /// A move of the game; callers only test its class.
    /// </summary>
    public interface IMove
    {
    }

    /// <summary>
    /// Records a swap of sides; Save writes it as an Exchange element, and Load rebuilds it.
    /// </summary>
    public class ExchangeMove : IMove
    {
        public ExchangeMove() { }
    }

    /// <summary>
    /// Carries no data and, like ResignMove and WinByBanRuleMove, is not written by
    /// ChessBoard.Save.
    /// </summary>
    public class DrawMove : IMove
    {
        public DrawMove() { }
    }

    public class ResignMove : IMove
    {
        public ExaminedPattern Pattern;

        public ResignMove(ExaminedPattern p)
        {
            Pattern = p;
        }
    }

    public class WinByBanRuleMove : IMove
    {
        public ExaminedPattern Pattern;

        public WinByBanRuleMove(ExaminedPattern p)
        {
            Pattern = p;
        }
    }


    /// <summary>
    /// A stone at cell (X, Y); X and Y are fixed at construction, while Color, IMG and effectArea
    /// are filled in by ChessBoard.DropStone.
    /// </summary>
    public class DropStoneMove : IMove
    {
        public EffectArea effectArea;
        public ExaminedPattern Pattern;

        public DropStoneMove(short X, short Y)
        {
            x = X;
            y = Y;
            Pattern = null;
        }
        public DropStoneMove(ExaminedPattern p)
        {
            x = p.X;
            y = p.Y;
            Pattern = p;
        }



        public StoneColor Color
        {
            get { return color; }
            set
            {
                color = value;
                // Each set creates a new Image placed 8 pixels up and left of the grid point; any
                // colour other than Black, including None, gets the white picture.
                img = new Image();
                img.SetValue(Canvas.LeftProperty, ChessBoard.XP[x] - 8);
                img.SetValue(Canvas.TopProperty, ChessBoard.YP[y] - 8);
                if (color == StoneColor.Black)
                {
                    img.Source = new BitmapImage(new Uri("Resources/black-stone.png", UriKind.Relative));
                }
                else
                {
                    img.Source = new BitmapImage(new Uri("Resources/white-stone.png", UriKind.Relative));
                }
            }
        }
        public short X { get { return x; } }
        public short Y { get { return y; } }
        public Image IMG { get { return img; } }

        private short x;
        private short y;
        private Image img;
        private StoneColor color;
    }

    public class EffectArea
    {
        public short leftMost;
        public short rightMost;
        public short topMost;
        public short downMost;

        public EffectArea(short leftMost, short rightMost, short topMost, short downMost)
        {
            this.leftMost = leftMost;
            this.rightMost = rightMost;
            this.topMost = topMost;
            this.downMost = downMost;
        }

        public void Clear()
        {
            // Returns to the single centre cell 7 used at the start of a game.
            leftMost = 7;
            rightMost = 7;
            topMost = 7;
            downMost = 7;
        }
        /// <summary>
        /// Widens the bounds to include the 5x5 block centred on (X, Y), clamped to 0..14; the
        /// bounds never shrink. For example, from all 7s, a stone at (1, 12) gives left 0, top 7,
        /// right 7 and down 14.
        /// </summary>
        public void UpdateEffectArea(short X, short Y)
        {
            int temp;
            temp = X - 2 > 0 ? X - 2 : 0;
            int tempTop = Y - 2 > 0 ? Y - 2 : 0;
            int tempRight = X + 2 > 14 ? 14 : X + 2;
            int tempDown = Y + 2 > 14 ? 14 : Y + 2;
            if (temp < leftMost)
            {
                leftMost = (short)temp;
            }
            if (tempRight > rightMost)
            {
                rightMost = (short)tempRight;
            }
            if (tempTop < topMost)
            {
                topMost = (short)tempTop;
            }
            if (tempDown > downMost)
            {
                downMost = (short)tempDown;
            }
        }

        /// <summary>
        /// Returns a separate object, so later drops do not change the copy kept on a move.
        /// </summary>
        public EffectArea Clone()
        {
            return new EffectArea(leftMost, rightMost, topMost, downMost);
        }
    }

}
