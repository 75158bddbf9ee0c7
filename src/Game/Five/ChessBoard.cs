/*
 * Keeps one game of five-in-a-row as static state: a 15x15 grid of placed stones, an ordered move
 * list, the side to move, a cursor cell and a bounding area around the stones, all drawn onto the
 * canvas given to SetBackGroundImage. Placing a stone runs from the cursor or a point through
 * DropStone, which checks the mode and the cell, builds the stone image and appends the move;
 * Withdraw and ResetMoves take stones off again. Review mode leaves every stone on the canvas and
 * only toggles visibility up to the ReviewMove counter. Save and Load write the move list to an
 * XML file in isolated storage and read it back, with Load replaying the drops. SetBackGroundImage
 * and SetCursorImage must be called before anything is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Game.Five
{
    public static class ChessBoard
    {
        /// <summary>
        /// Canvas X position for each of the 15 columns, index 0 to 14; stones are drawn 8 pixels
        /// and the cursor 6 pixels up and left of these points.
        /// </summary>
        public static double[] XP = { 16 - 10, 48 - 10, 79 - 10, 111 - 10, 142 - 10, 174 - 10, 205 - 10, 237 - 10, 269 - 10, 300 - 10, 332 - 10, 363 - 10, 395 - 10, 426 - 10, 458 - 10 };
        /// <summary>
        /// Canvas Y position for each of the 15 rows, used the same way as XP.
        /// </summary>
        public static double[] YP = { 16 - 10, 47 - 10, 79 - 10, 111 - 10, 142 - 10, 174 - 10, 205 - 10, 237 - 10, 268 - 10, 300 - 10, 332 - 10, 363 - 10, 395 - 10, 426 - 10, 458 - 10 };
        /// <summary>
        /// Bounds of the area around the placed stones, starting as the single centre cell 7; each
        /// drop widens it, and a copy is stored on that stone's move.
        /// </summary>
        public static EffectArea effectArea = new EffectArea(7, 7, 7, 7);
        /// <summary>
        /// Side to play next; DropStone flips it after each stone and Withdraw flips it back.
        /// </summary>
        private static StoneColor CurrentColor = StoneColor.Black;
        static string currentGameFileName = "currentGame.xml";
        public static GameMode Mode { get; set; }
        

        static Image cursorImage = null;
        static Canvas backGroundImage = null;

        public static void SetBackGroundImage(Canvas canvas) { backGroundImage = canvas; }

        /// <summary>
        /// Also moves the cursor to cell (7, 7), so this must be called before ResetCursor or any
        /// cursor move.
        /// </summary>
        public static void SetCursorImage(Image cursor) { cursorImage = cursor; ResetCursor(7, 7); }

        static short cursorX = 7;
        static short cursorY = 7;

        /// <summary>
        /// Stone at each [x, y] cell, or null when the cell is empty; DropStone fills it, and
        /// Withdraw and ResetMoves clear it.
        /// </summary>
        public static DropStoneMove[,] StoneArray = new DropStoneMove[15, 15];

        /// <summary>
        /// All moves in play order, with stones and exchanges mixed; review positions and Save
        /// follow this order.
        /// </summary>
        private static List<IMove> moves = new List<IMove>();

        /// <summary>
        /// Number of moves currently shown in review mode, counted from the start of moves.
        /// </summary>
        private static int ReviewMove = 0;

        static ChessBoard()
        {
            // Every cell is still null at this point, so ResetMoves never touches the canvas,
            // which has not been set yet.
            ResetMoves();
        }

        /// <summary>
        /// Marks every move as shown, so that after Load, ReviewLastMove can step back from the
        /// final move.
        /// </summary>
        public static void ResetReviewMove() { ReviewMove = moves.Count; }

        /// <summary>
        /// Undo the last stone move
        /// </summary>
        public static void Withdraw()
        {
            // Trailing non-stone moves are dropped on the way to the last stone. The list never
            // falls below two moves, so the first two moves cannot be taken back. With three moves
            // ending in an exchange, only the exchange is removed.
            while (moves.Count > 2)
            {
                IMove im = moves[moves.Count - 1];
                if (im is DropStoneMove)
                {
                    DropStoneMove sm = im as DropStoneMove;
                    backGroundImage.Children.Remove(sm.IMG);
                    moves.RemoveAt(moves.Count - 1);
                    // The effect area is not narrowed, so it still covers the removed stone.
                    StoneArray[sm.X, sm.Y] = null;
                    if (CurrentColor == StoneColor.Black) CurrentColor = StoneColor.White;
                    else CurrentColor = StoneColor.Black;
                    break;
                }
                moves.RemoveAt(moves.Count - 1);
            }
        }

        public static void ReviewLastMove()
        {
            if (Mode != GameMode.ReviewMode) return;
            // Because of this check, this method never hides the first move.
            if (ReviewMove < 2) return;
            // Hides the newest shown move and then counts it out; a non-stone move uses up a step
            // with no visible change.
            IMove im = moves[ReviewMove - 1];
            ReviewMove--;
            if (im is DropStoneMove)
            {
                DropStoneMove sm = im as DropStoneMove;
                sm.IMG.Visibility = Visibility.Collapsed;
            }
            return;
        }

        public static void ReviewNextMove()
        {
            if (Mode != GameMode.ReviewMode) return;
            if (ReviewMove >= moves.Count) return;
            ReviewMove++;
            // After the increment, moves[ReviewMove - 1] is the newly shown move.
            IMove im = moves[ReviewMove - 1];
            if (im is DropStoneMove)
            {
                DropStoneMove sm = im as DropStoneMove;
                sm.IMG.Visibility = Visibility.Visible;
            }
            return;
        }

        public static void GoToMove(int num)
        {
            if (Mode != GameMode.ReviewMode) return;
            // num is one-based; moves up to num are shown and moves after num are hidden.
            if (num > moves.Count || num < 1) return;
            ReviewMove = num;
            // Example with five moves and num 3: moves 1 to 3 become visible and moves 4 and 5
            // collapse. Every stone is set, so the result does not depend on the earlier position.
            for (int i = 1; i <= moves.Count; i++)
            {
                IMove im = moves[i - 1];
                if (im is DropStoneMove)
                {
                    DropStoneMove sm = im as DropStoneMove;
                    sm.IMG.Visibility = i > num ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        public static void ResetMoves()
        {
            // ReviewMove and Mode are left unchanged; Load sets them after replaying.
            CurrentColor = StoneColor.Black;
            effectArea.Clear();
            for (short x = 0; x < 15; x++)
            {
                for (short y = 0; y < 15; y++)
                {
                    DropStoneMove sm = StoneArray[x, y];
                    if (sm != null)
                    {
                        // Images are removed from the canvas rather than hidden, so they are gone
                        // in both modes.
                        backGroundImage.Children.Remove(sm.IMG);
                        StoneArray[x, y] = null;
                    }

                }
            }
            moves.Clear();
        }



        /// <summary>
        /// Places the cursor image 6 pixels up and left of the grid point of cell (x, y); x and y
        /// must be 0 to 14, or the XP/YP lookup throws.
        /// </summary>
        public static void ResetCursor(short x, short y)
        {
            cursorX = x;
            cursorY = y;
            cursorImage.SetValue(Canvas.TopProperty, YP[cursorY] - 6);
            cursorImage.SetValue(Canvas.LeftProperty, XP[cursorX] - 6);
        }

        public static void CursorMoveLeft()
        {
            // The four arrow moves stop at the board edge instead of wrapping around.
            if (cursorX - 1 >= 0)
                ResetCursor((short)(cursorX - 1), cursorY);
        }

        public static void CursorMoveRight()
        {
            if (cursorX + 1 < 15)
                ResetCursor((short)(cursorX + 1), cursorY);
        }

        public static void CursorMoveUp()
        {
            if (cursorY - 1 >= 0)
                ResetCursor(cursorX, (short)(cursorY - 1));
        }

        public static void CursorMoveDown()

        {
            if (cursorY + 1 < 15)
                ResetCursor(cursorX, (short)(cursorY + 1));
        }

        public static void MoveCursorTo(Point p)
        {
            // Truncating division by 32 picks the cell, for example X 100 gives column 3. There is
            // no range check here, so a point far enough off the board gives an index that
            // ResetCursor cannot look up.
            short x = (short)(p.X / 32);
            short y = (short)(p.Y / 32);
            ResetCursor(x, y);
        }

        public static void ExchangePlayers()
        {
            // Only records the exchange; CurrentColor is left unchanged.
            ExchangeMove move = new ExchangeMove();
            moves.Add(move);
        }

        public static bool DropStoneAtCursor()
        {
            Point p = new Point();
            // Turns the cursor cell into canvas coordinates for DropStone(Point). For example,
            // cursorX 3 gives XP[3] = 101, and 101 / 32 truncates back to 3.
            p.X = XP[cursorX];
            p.Y = YP[cursorY];
            return DropStone(p);
        }

        public static bool DropStone(DropStoneMove move)
        {
            // Stones can only be added in play mode, which is why Load switches to PlayMode before
            // replaying.
            if (Mode != GameMode.PlayMode)
            {
                return false;
            }
            short x = move.X;
            short y = move.Y;
            // Indexes of 15 or more give false.
            if (x < 15 && y < 15)
            {
                if (StoneArray[x, y] == null)
                {
                    // The area is widened before it is copied, so the copy on the move already
                    // includes this stone.
                    effectArea.UpdateEffectArea(x, y);
                    // Setting Color builds move.IMG, so it must happen before the image is added
                    // below.
                    move.Color = CurrentColor;
                    move.effectArea = effectArea.Clone();
                    // The cursor is taken off and added back after the stone, so it is the last
                    // child and draws on top; it also jumps to the new stone.
                    backGroundImage.Children.Remove(cursorImage);
                    backGroundImage.Children.Add(move.IMG);
                    ResetCursor(x, y);
                    backGroundImage.Children.Add(cursorImage);
                    StoneArray[x, y] = move;
                    moves.Add(move);
                    // Turns alternate by stone only; exchanges do not change which colour comes
                    // next.
                    if (CurrentColor == StoneColor.Black)
                    {
                        CurrentColor = StoneColor.White;
                    }
                    else
                    {
                        CurrentColor = StoneColor.Black;
                    }
                    return true;
                }
            }
            return false;
        }

        public static bool DropStone(Point p)
        {

            // Each 32 pixels maps to one cell, for example the point (100, 40) gives cell (3, 1).
            short x = (short)(p.X / 32);
            short y = (short)(p.Y / 32);
            DropStoneMove move = new DropStoneMove(x, y);
            return DropStone(move);
        }



        public static short[][] GetStoneArray()
        {
            // Copies the board as [x][y] numbers: 0 for an empty cell, otherwise the StoneColor
            // value, so 1 for Black and 2 for White.
            short[][] result = new short[15][];
            for (int i = 0; i < 15; i++)
            {
                result[i] = new short[15];
                for (int j = 0; j < 15; j++)
                {
                    result[i][j] = 0;
                    DropStoneMove sm = StoneArray[i, j];
                    if (sm != null)
                    {
                        result[i][j] = (short)sm.Color;
                    }
                }
            }
            return result;
        }

        public static DropStoneMove LastStoneMove()
        {
            int len = moves.Count;
            // Scans backwards past exchanges and other non-stone moves; returns null when no stone
            // has been placed.
            for (int i = len - 1; i >= 0; i--)
            {
                IMove im = moves[i];
                if (im is DropStoneMove)
                {
                    return im as DropStoneMove;
                }
            }
            return null;
        }

        public static void Load()
        {
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storage.FileExists(currentGameFileName))
                {
                    using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(currentGameFileName, FileMode.Open, storage))
                    {
                        // The board is cleared only when a saved file exists; with no file, the
                        // current game stays as it is.
                        ResetMoves();
                        // Parsing happens outside the try block, so malformed XML throws out of
                        // Load.
                        XDocument document = XDocument.Load(stream);
                        XElement element = document.Element("Moves");
                        // Any later error, such as a missing root, a missing attribute or a bad
                        // number, is swallowed. The moves replayed so far stay, and the mode stays
                        // PlayMode.
                        try
                        {
                            // This must come before the replay, because DropStone refuses stones
                            // outside play mode.
                            Mode = GameMode.PlayMode;
                            // Elements with other names are skipped.
                            foreach (XElement x in element.Elements())
                            {
                                if (x.Name.LocalName.Equals("DropStone"))
                                {
                                    // Colours are not read from the file; replaying the drops in
                                    // order recomputes them by alternation.
                                    short X = Int16.Parse(x.Attribute("X").Value);
                                    short Y = Int16.Parse(x.Attribute("Y").Value);
                                    DropStoneMove move = new DropStoneMove(X, Y);
                                    DropStone(move);

                                }
                                else if (x.Name.LocalName.Equals("Exchange"))
                                {
                                    ExchangePlayers();
                                }
                            }
                            if (element.Attribute("mode").Value.Equals("Play", StringComparison.OrdinalIgnoreCase))
                            {
                                Mode = GameMode.PlayMode;
                            }
                            else
                            {
                                // Review starts with every replayed move shown.
                                ResetReviewMove();
                                Mode = GameMode.ReviewMode;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
        }

        public static void Save()
        {
            // Any mode other than PlayMode is written as Review.
            XDocument document = XDocument.Parse("<Moves mode=\"\"></Moves>");
            if (Mode == GameMode.PlayMode)
            {
                document.Element("Moves").Attribute("mode").Value = "Play";
            }
            else
            {
                document.Element("Moves").Attribute("mode").Value = "Review";
            }
            for (int i = 0; i < moves.Count; i++)
            {
                IMove move = moves[i];
                XElement element = null;
                // Only stone and exchange moves are written; other move kinds are left out, and
                // stone colours are not stored.
                if (move is DropStoneMove)
                {
                    DropStoneMove sm = move as DropStoneMove;

                    element = XElement.Parse("<DropStone X=\"\" Y=\"\" />");
                    element.Attribute("X").Value = sm.X.ToString();
                    element.Attribute("Y").Value = sm.Y.ToString();

                }
                else if (move is ExchangeMove)
                {
                    element = XElement.Parse("<Exchange />");
                    
                }
                if (element != null)
                {
                    document.Element("Moves").Add(element);
                }
            }
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create replaces any earlier saved game.
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(currentGameFileName, FileMode.Create, storage))
                {
                    document.Save(stream);
                }
            }
        }

    }
}
