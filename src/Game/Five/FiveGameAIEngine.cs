/*
 * Chooses the next stone for the side to move in a five-in-a-row game on a 15 by 15 board read
 * from ChessBoard, and reports it through an event. FindBestMove examines the last stone played
 * and fills two per-cell tables of what each empty cell in the effect area would form for either
 * side. It then runs a fixed sequence of stages, from immediate wins and blocks down to a
 * heuristic score, and returns at the first stage that picks a cell. Threats are judged by four
 * mutually recursive searches that write a stone into the shared board array, recurse, and reset
 * the cell to 0 before acting on the result, with a move counter checked against DEPTH bounding
 * the recursion.
 */
using System;
using System.Linq;
using Microsoft.Phone.Controls;

namespace Game.Five
{
    /// <summary>
    /// Holds no instance state besides the event; the search itself is static and works on the
    /// board and last move that ChessBoard exposes.
    /// </summary>
    public class FiveGameAIEngine
    {
        /// <summary>
        /// Upper bound on NumOfMoves, the count of simulated stones along one threat line. Offense,
        /// OffensiveDefense and DefensiveOffense return false once the count passes it, so anything
        /// deeper than this is treated as not shown by the search.
        /// </summary>
        private static int DEPTH = 20;
        /// <summary>
        /// Shared generator used only to break ties between equally scored cells in the final
        /// heuristic stage of FindBestMove.
        /// </summary>
        private static Random rand = new Random();
        /// <summary>
        /// Raised with the chosen move. Play invokes the delegate directly, so a handler has to be
        /// attached before Play is called.
        /// </summary>
        public event EventHandler<ComputerMoveEventArg> RaiseComputerMove;

        /// <summary>
        /// Runs the whole search synchronously on the caller's thread and then raises
        /// RaiseComputerMove with the result, so handlers see the move only after FindBestMove has
        /// returned.
        /// </summary>
        public void Play()
        {
            IMove nextMove = FindBestMove();
            RaiseComputerMove(this, new ComputerMoveEventArg(nextMove));
        }

        /// <summary>
        /// Same as Play, but first disables the given page so it takes no input while the search
        /// runs; the page is not enabled again here.
        /// </summary>
        public void Play(PhoneApplicationPage page)
        {
            page.IsEnabled = false;
            IMove nextMove = FindBestMove();
            RaiseComputerMove(this, new ComputerMoveEventArg(nextMove));
        }

        /// <summary>
        /// Probes one cell by writing the stone, letting ExaminedPattern.Examine read the lines
        /// through (X, Y), and putting 0 back before returning, so the board is unchanged
        /// afterwards. An occupied cell yields null rather than a pattern.
        /// </summary>
        private static ExaminedPattern IfDropStoneAt(short[][] board, short X, short Y, StoneColor color)
        {
            if (board[X][Y] == 0)
            {
                board[X][Y] = (short)color;
                ExaminedPattern ep = ExaminedPattern.Examine(board, X, Y, color);
                board[X][Y] = 0;
                return ep;
            }
            return null;
        }

        /// <summary>
        /// Maps Black to White and every other value to Black.
        /// </summary>
        private static StoneColor opponent(StoneColor color)
        {
            if (color == StoneColor.Black)
                return StoneColor.White;
            else
                return StoneColor.Black;
        }

        /// <summary>
        /// Examines the most recent stone, caches the result on that move's Pattern and returns it.
        /// With no last move it returns null and nothing is cached.
        /// </summary>
        public static ExaminedPattern FindExamedPatternOfLastMove()
        {
            short[][] board = ChessBoard.GetStoneArray();
            DropStoneMove lastMove = ChessBoard.LastStoneMove();
            if (lastMove != null)
            {
                ExaminedPattern ep = ExaminedPattern.Examine(board, lastMove.X, lastMove.Y, lastMove.Color);
                lastMove.Pattern = ep;
                return ep;
            }
            return null;
        }

        /// <summary>
        /// Returns the move for the side that did not place ChessBoard's last stone, and expects a
        /// last move to exist. Stages run in priority order and each returns as soon as it chooses
        /// a cell, so later stages run only when every earlier one found nothing.
        /// </summary>
        public static IMove FindBestMove()
        {
            short[][] board = ChessBoard.GetStoneArray();
            DropStoneMove lastMove = ChessBoard.LastStoneMove();
            // The last stone's pattern is stored on the move and reused below as the threat that
            // has to be answered.
            ExaminedPattern lastEP = ExaminedPattern.Examine(board, lastMove.X, lastMove.Y, lastMove.Color);
            lastMove.Pattern = lastEP;
            // Five or more for the side that just moved has already ended the game, so the answer
            // is a resignation rather than a stone.
            if (lastEP.MaxValidLength > 4)
                return new ResignMove(lastEP);
            if (lastEP.MaxValidLength == 0)	// in case of 长连或禁手
                return new WinByBanRuleMove(lastEP);

            // Only cells inside this rectangle are searched. x walks columns from leftMost to
            // rightMost and y walks rows from topMost to downMost, and both tables below are
            // indexed [x, y] to match board[x][y].
            EffectArea effectArea = ChessBoard.effectArea;
            short eeuCol = effectArea.leftMost;
            short eeuRow = effectArea.topMost;
            short eedCol = effectArea.rightMost;
            short eedRow = effectArea.downMost;

            // firstArray holds what the side to move would form at each empty cell, and
            // secondArray what the side that just moved would form there. Entries are filled only
            // for empty cells inside the effect area, and the area loops below skip occupied cells
            // before reading them.
            ExaminedPattern[,] firstArray = new ExaminedPattern[15, 15];
            ExaminedPattern[,] secondArray = new ExaminedPattern[15, 15];
            // oppoColor is the side to move; lastMove.Color is the side whose threats must be
            // answered.
            StoneColor oppoColor = opponent(lastMove.Color);

            #region 好 脚踢死对方 唯一 4
            // First pass fills firstArray and returns at once if any cell gives the side to move
            // more than four, so a winning cell beats every other choice. Cells after it in the
            // scan stay null, which does not matter because the method has already returned.
            for (short i = eeuCol; i <= eedCol; i++)
                for (short j = eeuRow; j <= eedRow; j++)
                {
                    if (board[i][j] == 0)
                    {
                        ExaminedPattern ep = IfDropStoneAt(board, i, j, oppoColor);
                        firstArray[i, j] = ep;

                        if (ep.MaxValidLength > 4)
                            return new DropStoneMove(ep);
                    }
                }
            // Second pass, reached only when no winning cell exists, fills secondArray from the
            // view of the side that just moved.
            for (short i = eeuCol; i <= eedCol; i++)
                for (short j = eeuRow; j <= eedRow; j++)
                {
                    if (board[i][j] != 0)
                        continue;

                    ExaminedPattern ep = IfDropStoneAt(board, i, j, lastMove.Color);
                    secondArray[i, j] = ep;
                    // If the other side could complete more than four here, the cell is taken as a
                    // block. It is passed over when the side to move's own pattern there has
                    // MaxValidLength 0, the value the top of the method treats as a banned result,
                    // and the scan goes on.
                    if (ep.MaxValidLength > 4 && firstArray[i, j].MaxValidLength != 0)
                        return new DropStoneMove(firstArray[i, j]);
                }
            #endregion 好 脚踢死对方 唯一 4线型

            #region 好 脚踢死对方 杀4、双冲4、或冲4使得对方之活3无人可堵
            // maxScore is first assigned in the next stage; this stage keeps only the first
            // qualifying cell.
            int maxScore;
            ExaminedPattern bestEP = null;
            for (short x = eeuCol; x <= eedCol; x++)
                for (short y = eeuRow; y <= eedRow; y++)
                {
                    if (board[x][y] != 0)
                        continue;

                    ExaminedPattern oppoEP = firstArray[x, y];
                    bool isWhat = false;
                    // Patterns that already force a win for the side to move are played at once.
                    // Only ThreeFour and SingleFour go on to the defence test, and every other
                    // pattern skips the cell.
                    switch (oppoEP.Friendly)
                    {
                        case FriendlyExaminedPattern.Overline:
                        case FriendlyExaminedPattern.FiveInRow:
                        case FriendlyExaminedPattern.ActiveFour:
                        case FriendlyExaminedPattern.DoubleFour:
                            return new DropStoneMove(oppoEP);
                        case FriendlyExaminedPattern.ThreeFour:
                        case FriendlyExaminedPattern.SingleFour:
                            break;
                        default:
                            continue;
                    }
                    // Once a cell is found the remaining fours are not tested, so the pick is the
                    // first one in scan order, columns first and then rows.
                    if (bestEP == null)
                    {
                        board[x][y] = (short)oppoColor;
                        // The stone is placed and Defense asks whether the other side has a stop
                        // point that holds against this four. False means no defence was found
                        // within DEPTH, so the four is taken.
                        isWhat = Defense(board, 4, oppoEP, 1);
                        board[x][y] = 0;
                        if (isWhat == false)
                            bestEP = oppoEP;
                    }
                }
            if (bestEP != null)
                return new DropStoneMove(bestEP);
            #endregion 好 脚踢死对方 杀4、双冲4、或冲4使得对方之活3无人可堵

            #region 不好 脚踢死对方 冲3使得对方之冲4后有活3 4个方向上走生成3后，对方冲4优于最优解之解的堵
            // Reached only when no earlier stage picked a cell, so bestEP is null here. If the
            // last stone made a three, each cell that stops it is tried and the blocks are scored.
            maxScore = Int16.MinValue;
            if (lastEP.MaxValidLength == 3)
            {
                bool isWhat = false;
                for (int i = 0; i < 4; i++)
                {
                    // Only directions whose line reaches the full MaxValidLength count as the
                    // three; shorter lines through the same stone are ignored.
                    if (lastEP.pattern[i] != null && lastEP.pattern[i].staticPattern.UsefulCount == lastEP.MaxValidLength)
                    {
                        // Step per TrendIndex as the code assigns it. dx is never negative, which
                        // the one-sided px bounds checks in Offense rely on.
                        short dx = 0, dy = 0;
                        switch (i)
                        {
                            case (int)TrendIndex.WE: dx = 0; dy = 1; break;
                            case (int)TrendIndex.NS: dx = 1; dy = 1; break;
                            case (int)TrendIndex.NW_SE: dx = 1; dy = 0; break;
                            case (int)TrendIndex.SW_NE: dx = 1; dy = -1; break;
                        }
                        // pos is how many steps the last stone sits from the start of its line
                        // pattern, so stepping back pos times reaches the first cell. Example: a
                        // stone at (7, 5) with pos 2 and step (1, 1) gives a start of (5, 3).
                        short dv = lastEP.pattern[i].pos;
                        short startX = (short)(lastEP.X - dx * dv);
                        short startY = (short)(lastEP.Y - dy * dv);
                        // StopMask packs the stop points as 4-bit fields, lowest first, each
                        // holding a one-based offset from the start. Shifting right by 4 moves to
                        // the next field, and the loop ends when no fields remain.
                        int stopMask = lastEP.pattern[i].staticPattern.StopMask;
                        for (; stopMask != 0; stopMask >>= 4)
                        {
                            // Example: StopMask 0x51 first yields 1, so offset 0, the start cell
                            // itself, and then 5, so offset 4. With step (0, 1) and start (7, 3)
                            // the stop points are (7, 3) and (7, 7).
                            int stopPos = (stopMask & 0xF) - 1;
                            short px = (short)(startX + stopPos * dx);
                            short py = (short)(startY + stopPos * dy);
                            ExaminedPattern firstEP = firstArray[px, py];
                            FriendlyExaminedPattern fep = firstEP.Friendly;
                            // Ranks blocks by the other side's stone count at the cell, then by
                            // its estimate, then by the side to move's estimate, as long as the
                            // lower terms stay inside their bit fields. Example: a count of 3 with
                            // estimates 2 and 7 gives 768 + 32 + 7 = 807.
                            int score = (secondArray[px, py].StoneCount() << 8) + (secondArray[px, py].Estimate() << 4) + firstEP.Estimate();
                            switch (fep)
                            {
                                case FriendlyExaminedPattern.Overline:
                                case FriendlyExaminedPattern.FiveInRow:
                                case FriendlyExaminedPattern.ActiveFour:
                                case FriendlyExaminedPattern.DoubleFour:
                                case FriendlyExaminedPattern.ThreeFour:
                                    return new DropStoneMove(firstEP);

                                // A double three is played only if two tests both fail. After it
                                // is placed, the other side must not be able to make a four from
                                // its last stone, and OffensiveDefense must find no way for that
                                // side to win through the counter-threat.
                                case FriendlyExaminedPattern.DoubleThree:
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, lastEP.X, lastEP.Y, 4, lastEP.color, 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                    {
                                        board[px][py] = (short)oppoColor;
                                        // as lastEP, 4 be 5 force opponent to defense
                                        isWhat = OffensiveDefense(board, 4, firstEP, lastEP, 1);
                                        board[px][py] = 0;

                                        if (isWhat == false)
                                            return new DropStoneMove(firstEP);
                                    }
                                    break;

                                // A single three or four block is played at once when
                                // OffensiveDefense at length 3 finds no win for the side that made
                                // the three. Otherwise the block still competes on score below.
                                case FriendlyExaminedPattern.SingleThree:
                                case FriendlyExaminedPattern.SingleFour:
                                    board[px][py] = (short)oppoColor;
                                    // as lastEP, 4 be 5 force opponent to defense
                                    isWhat = OffensiveDefense(board, 3, firstEP, lastEP, 1);
                                    board[px][py] = 0;

                                    if (isWhat == false)
                                        return new DropStoneMove(firstEP);

                                    break;

                                #region contradiction
                                // Banned blocks get the lowest int score, so any later stop point
                                // replaces them. One can still be chosen when it is the first stop
                                // point seen.
                                case FriendlyExaminedPattern.OverLineProhibited:
                                case FriendlyExaminedPattern.DoubleThreeProhibited:
                                case FriendlyExaminedPattern.DoubleFourProhibited:
                                    score = Int32.MinValue;
                                    break;
                                #endregion
                                // For other blocks, the score is doubled when the side that made
                                // the three cannot then find a winning line of length three or
                                // more from its last stone. Example: 807 becomes 1614.
                                default:
                                    board[px][py] = (short)oppoColor;
                                    bool contra = Offense(board, lastEP.X, lastEP.Y, 3, lastEP.color, 1);
                                    board[px][py] = 0;
                                    if (contra == false)
                                        score <<= 1;
                                    break;
                            }
                            // The first stop point is accepted because bestEP is still null. Later
                            // ones need a strictly higher score, so ties keep the earlier point,
                            // and the best block is played even when no test approved it.
                            if (bestEP == null || (score > maxScore))
                            {
                                bestEP = firstEP;
                                maxScore = score;
                            }
                        }
                    }
                }
            }
            if (bestEP != null)
                return new DropStoneMove(bestEP);
            #endregion 不好 脚踢死对方 冲3使得对方之冲4后有活3 4个方向上走生成3后，对方冲4优于最优解之解的堵

            #region 不好 脚踢死对方 杀4
            // Looks for cells where the other side would form a four that the side to move could
            // not hold, and takes the best of them as a block. Cells with MaxValidLength 0 for the
            // side to move are skipped.
            maxScore = Int16.MinValue;
            bestEP = null;
            for (short x = eeuCol; x <= eedCol; x++)
                for (short y = eeuRow; y <= eedRow; y++)
                {
                    if (board[x][y] != 0 || firstArray[x, y].MaxValidLength == 0)
                        continue;

                    ExaminedPattern secondEP = secondArray[x, y];
                    FriendlyExaminedPattern fep = secondEP.Friendly;
                    // Patterns that already force a win for the other side are blocked at once;
                    // only SingleFour goes on to the defence test.
                    switch (fep)
                    {
                        case FriendlyExaminedPattern.Overline:
                        case FriendlyExaminedPattern.FiveInRow:
                        case FriendlyExaminedPattern.ActiveFour:
                        case FriendlyExaminedPattern.DoubleFour:
                        case FriendlyExaminedPattern.ThreeFour:
                            return new DropStoneMove(firstArray[x, y]);

                        case FriendlyExaminedPattern.SingleFour:
                            break;

                        default:
                            continue;
                    }
                    // secondEP.color is the other side, so this places its stone and asks whether
                    // the side to move can defend. spoiled false means it cannot, so the cell has
                    // to be occupied first.
                    board[x][y] = (short)secondEP.color;
                    bool spoiled = Defense(board, 4, secondEP, 1);
                    board[x][y] = 0;
                    if (spoiled == false)
                    {
                        // Example: a stone count of 2, an estimate of 5 and an own estimate of 4
                        // give 131072 + 1280 + 4 = 132356. maxScore starts at Int16.MinValue, so
                        // any score above -32768 can be chosen.
                        int score = (secondEP.StoneCount() << 16) + (secondEP.Estimate() << 8) + firstArray[x, y].Estimate();
                        if (score > maxScore)
                        {
                            maxScore = score;
                            bestEP = firstArray[x, y];
                        }
                    }
                }
            if (bestEP != null)
                return new DropStoneMove(bestEP);
            #endregion 不好 脚踢死对方 杀4

            #region 不好 脚踢死对方 冲4
            // Turns to the side to move's own threats. Strong ones, double three included, are
            // played at once, and single threes and fours are kept only if Defense at length 3
            // finds no reply for the other side.
            maxScore = Int16.MinValue;
            bestEP = null;
            for (short x = eeuCol; x <= eedCol; x++)
                for (short y = eeuRow; y <= eedRow; y++)
                {
                    if (board[x][y] != 0)
                        continue;

                    ExaminedPattern firstEP = firstArray[x, y];
                    FriendlyExaminedPattern fep = firstEP.Friendly;
                    switch (fep)
                    {
                        case FriendlyExaminedPattern.Overline:
                        case FriendlyExaminedPattern.FiveInRow:
                        case FriendlyExaminedPattern.ActiveFour:
                        case FriendlyExaminedPattern.DoubleFour:
                        case FriendlyExaminedPattern.DoubleThree:
                        case FriendlyExaminedPattern.ThreeFour:
                            return new DropStoneMove(firstArray[x, y]);

                        case FriendlyExaminedPattern.SingleThree:
                        case FriendlyExaminedPattern.SingleFour:
                            // firstEP.color is the side to move, so Defense here tests the other
                            // side's ability to stop this threat.
                            board[x][y] = (short)firstEP.color;
                            bool locked = Defense(board, 3, firstEP, 1);
                            board[x][y] = 0;
                            if (locked == false)
                            {
                                // Among unanswerable threats the highest Estimate wins, and ties
                                // keep the earliest cell in scan order.
                                int score = firstEP.Estimate();
                                if (score > maxScore)
                                {
                                    maxScore = score;
                                    bestEP = firstEP;
                                }
                            }
                            break;
                    }
                }
            if (bestEP != null)
                return new DropStoneMove(bestEP);
            #endregion 不好 脚踢死对方 冲4

            #region 不好 脚踢死对方 冲3
            // Same as the block-the-four stage, extended to double threes and single threes. It
            // blocks cells where the other side would make a three or four the side to move cannot
            // hold, skipping cells with MaxValidLength 0 for the side to move.
            maxScore = Int16.MinValue;
            bestEP = null;
            for (short x = eeuCol; x <= eedCol; x++)
                for (short y = eeuRow; y <= eedRow; y++)
                {
                    if (board[x][y] != 0 || firstArray[x, y].MaxValidLength == 0)
                        continue;

                    ExaminedPattern secondEP = secondArray[x, y];
                    FriendlyExaminedPattern fep = secondEP.Friendly;
                    switch (fep)
                    {
                        case FriendlyExaminedPattern.Overline:
                        case FriendlyExaminedPattern.FiveInRow:
                        case FriendlyExaminedPattern.ActiveFour:
                        case FriendlyExaminedPattern.DoubleFour:
                        case FriendlyExaminedPattern.DoubleThree:
                        case FriendlyExaminedPattern.ThreeFour:
                            return new DropStoneMove(firstArray[x, y]);

                        case FriendlyExaminedPattern.SingleThree:
                        case FriendlyExaminedPattern.SingleFour:
                            board[x][y] = (short)secondEP.color;
                            bool locked = Defense(board, 3, secondEP, 1);
                            board[x][y] = 0;
                            if (locked == false)
                            {
                                // Same weighting as the block-the-four stage: the other side's
                                // stone count first, then its estimate, then the side to move's
                                // estimate.
                                int score = (secondEP.StoneCount() << 16) + (secondEP.Estimate() << 8) + firstArray[x, y].Estimate();
                                if (score > maxScore)
                                {
                                    maxScore = score;
                                    bestEP = firstArray[x, y];
                                }
                            }
                            break;
                    }
                }
            if (bestEP != null)
                return new DropStoneMove(bestEP);
            #endregion

            #region 不好 脚踢死对方 活2以下 HEURISTIC 估计
            // Final stage scores every non-banned empty cell and keeps the highest. vr holds the
            // best score so far and vi the number of cells tied at it.
            int vr = 0;
            int vi = 0;
            for (short x = eeuCol; x <= eedCol; x++)
                for (short y = eeuRow; y <= eedRow; y++)
                {
                    if (board[x][y] != 0)
                        continue;

                    ExaminedPattern firstEP = firstArray[x, y];
                    // The three prohibited results are never chosen in this stage.
                    if (firstEP.Friendly == FriendlyExaminedPattern.OverLineProhibited
                        || firstEP.Friendly == FriendlyExaminedPattern.DoubleThreeProhibited
                        || firstEP.Friendly == FriendlyExaminedPattern.DoubleFourProhibited
                        )
                        continue;
                    else
                    {
                        // The side to move's own estimate dominates, then the other side's stone
                        // count and estimate. Example: values 3, 2 and 1 give 196608 + 512 + 1 =
                        // 197121.
                        int score = (firstEP.Estimate() << 16) + (secondArray[x, y].StoneCount() << 8) + secondArray[x, y].Estimate();
                        if (score > vr)
                        {
                            vr = score;
                            vi = 1;
                            bestEP = firstEP;
                        }
                        else if (score == vr)
                        {
                            // Breaks ties at random. vi counts the cells seen so far with the best
                            // score, and a tied cell replaces the current pick with probability
                            // 1/vi, so equal-scored cells share the choice. Because vr starts at
                            // 0, a cell must score above 0 before it can be picked at all.
                            if (rand.Next(0, ++vi) == 0)
                            {
                                bestEP = firstEP;
                            }
                        }
                    }
                }
            if (bestEP != null)
                return new DropStoneMove(bestEP);
            #endregion 不好 脚踢死对方 估计

            // Reached only when every empty cell in the area was banned or scored 0 or less, or
            // the area had no empty cell at all.
            return new DrawMove();	// with no blank effect area
        }

        #region Dropping Strategy
        /// <summary>
        /// Answers whether the side opposing lastEP.color can hold against the threat lastEP
        /// describes, with that threat's stone already on the board. It tries each stop point of
        /// each full-length line, placing the defending stone there, and returns true at the first
        /// point after which the attacker finds no continuation of the required length; false means
        /// every stop point failed. minLen is the pattern length the attacker must keep reaching.
        /// It has no DEPTH check of its own and relies on its callees for the bound.
        /// </summary>
        private static bool Defense(short[][] board, int minLen, ExaminedPattern lastEP, int NumOfMoves)
        {
            int maxLen = lastEP.MaxValidLength;	// minLen <= maxLen
            StoneColor oppoColor = opponent(lastEP.color);
            bool isWhat = false;

            #region 回头堵
            for (int i = 0; i < 4; i++)
            {
                // Same start and stop point walk as in FindBestMove; only lines that reach
                // MaxValidLength are examined.
                if (lastEP.pattern[i] != null && lastEP.pattern[i].staticPattern.UsefulCount == maxLen)
                {
                    // 方向微调
                    short dx = 0, dy = 0;
                    switch (i)
                    {
                        case (int)TrendIndex.WE: dx = 0; dy = 1; break;
                        case (int)TrendIndex.NS: dx = 1; dy = 1; break;
                        case (int)TrendIndex.NW_SE: dx = 1; dy = 0; break;
                        case (int)TrendIndex.SW_NE: dx = 1; dy = -1; break;
                    }
                    short dv = lastEP.pattern[i].pos;
                    short startX = (short)(lastEP.X - dx * dv);
                    short startY = (short)(lastEP.Y - dy * dv);
                    int stopMask = lastEP.pattern[i].staticPattern.StopMask;
                    for (; stopMask != 0; stopMask >>= 4)
                    {
                        int stopPos = (stopMask & 0xF) - 1;
                        short px = (short)(startX + stopPos * dx);
                        short py = (short)(startY + stopPos * dy);
                        // newEP is what the defender forms by blocking here; stronger blocks need
                        // fewer follow-up checks.
                        ExaminedPattern newEP = IfDropStoneAt(board, px, py, oppoColor);
                        FriendlyExaminedPattern newFP = newEP.Friendly;
                        switch (newFP)
                        {
                            // A banned block cannot be played, so the point is skipped and the
                            // next stop point is tried.
                            case FriendlyExaminedPattern.OverLineProhibited:
                            case FriendlyExaminedPattern.DoubleThreeProhibited:
                            case FriendlyExaminedPattern.DoubleFourProhibited:
                                break;
                            // A block that completes five for the defender wins outright, so the
                            // defence holds.
                            case FriendlyExaminedPattern.Overline:
                            case FriendlyExaminedPattern.FiveInRow:
                                // valid 5 in row
                                return true;

                            // A block that makes an active or double four holds only if the
                            // attacker cannot reach five first from its threat stone.
                            case FriendlyExaminedPattern.ActiveFour:
                            case FriendlyExaminedPattern.DoubleFour:
                                board[px][py] = (short)oppoColor;
                                isWhat = Offense(board, lastEP.X, lastEP.Y, 5, lastEP.color, NumOfMoves + 1);
                                board[px][py] = 0;
                                if (isWhat == false)
                                    return true;
                                break;

                            // When the attacker must keep making fives, a four-forming block holds
                            // if the attacker cannot do so. At lower levels, OffensiveDefense
                            // decides whether the attacker still wins through the defender's new
                            // four.
                            case FriendlyExaminedPattern.ThreeFour:
                            case FriendlyExaminedPattern.SingleFour:
                                if (minLen > 4)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, lastEP.X, lastEP.Y, minLen, lastEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                        return true;
                                }
                                else
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = OffensiveDefense(board, minLen, newEP, lastEP, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                        return true;
                                }
                                break;

                            // Same split one level lower: a three-forming block holds against a
                            // requirement above three if the attacker cannot meet it, and
                            // otherwise OffensiveDefense judges the counter-three.
                            case FriendlyExaminedPattern.DoubleThree:
                            case FriendlyExaminedPattern.SingleThree:
                                if (minLen > 3)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, lastEP.X, lastEP.Y, minLen, lastEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                        return true;
                                }
                                else
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = OffensiveDefense(board, minLen, newEP, lastEP, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                        return true;
                                }
                                break;

                            // A plain block holds if the attacker cannot continue at minLen. With
                            // minLen 3, if the blocking stone itself gives the defender a winning
                            // line of four, the attacker is held to 4 instead. Example: minLen 3
                            // plus a block that threatens a four means the attacker needs a four
                            // to keep the initiative.
                            default:
                                int offense = minLen;
                                if (minLen == 3)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, px, py, 4, oppoColor, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat)
                                        offense = 4;
                                }
                                board[px][py] = (short)oppoColor;
                                isWhat = Offense(board, lastEP.X, lastEP.Y, offense, lastEP.color, NumOfMoves + 1);
                                board[px][py] = 0;
                                if (isWhat == false)
                                    return true;
                                break;
                        }
                    }
                }
            }
            #endregion

            return false;	// all offense or not enough offense
        }

        /// <summary>
        /// Answers whether color can win starting near its stone at (x, y). It tries empty cells up
        /// to four steps each way along the four directions. A drop reaching at least minLen either
        /// wins outright on a four or five pattern, or is placed and handed to Defense, and a drop
        /// the opponent cannot defend returns true.
        /// </summary>
        private static bool Offense(short[][] board, short x, short y, int minLen, StoneColor color, int NumOfMoves)
        {
            // Past the depth limit the search gives up and reports no win.
            if (NumOfMoves > DEPTH)
                return false;
            short dropColor = (short)color;
            // lifeColor is the opponent; its stones end the walk in a direction because no line of
            // color can pass through them.
            short lifeColor = (short)opponent(color);
            bool ret = false;
            for (int i = 0; i < 4; i++)
            {
                short dx = 0, dy = 0;
                switch (i)
                {
                    case (int)TrendIndex.WE: dx = 0; dy = 1; break;
                    case (int)TrendIndex.NS: dx = 1; dy = 1; break;
                    case (int)TrendIndex.NW_SE: dx = 1; dy = 0; break;
                    case (int)TrendIndex.SW_NE: dx = 1; dy = -1; break;
                }

                // backward from (x, y)
                for (short n = 1; n <= 4; ++n)
                {
                    // dx is 0 or 1, so walking backward px can only fall below 0 and never rise
                    // above 14. py can move either way and is checked on both sides, and the
                    // forward walk checks the mirrored bounds.
                    short px = (short)(x - n * dx);
                    short py = (short)(y - n * dy);
                    if (px < 0 || py < 0 || py > 14 || board[px][py] == lifeColor)
                        break;
                    // Own stones are stepped over, so the walk reaches cells beyond them up to
                    // four steps away.
                    if (board[px][py] != 0)
                        continue;

                    ExaminedPattern newEP = IfDropStoneAt(board, px, py, color);
                    int newLength = newEP.MaxValidLength;
                    // Drops that reach less than minLen are ignored, as are results not listed in
                    // the switch, the banned ones among them.
                    if (newLength >= minLen)
                    {
                        FriendlyExaminedPattern newFP = newEP.Friendly;
                        switch (newFP)
                        {
                            case FriendlyExaminedPattern.Overline:
                            case FriendlyExaminedPattern.FiveInRow:
                            case FriendlyExaminedPattern.ActiveFour:
                            case FriendlyExaminedPattern.DoubleFour:
                                // found valid 5 in row
                                return true;

                            // A three or four counts as a win only if Defense finds no stop point
                            // that holds; the stone is removed before the result is read.
                            case FriendlyExaminedPattern.DoubleThree:
                            case FriendlyExaminedPattern.ThreeFour:
                            case FriendlyExaminedPattern.SingleFour:
                            case FriendlyExaminedPattern.SingleThree:
                                board[px][py] = dropColor;
                                ret = Defense(board, minLen, newEP, NumOfMoves + 1);
                                board[px][py] = 0;
                                if (ret == false)
                                    return true;
                                break;
                        }
                    }
                }

                // forward from (x, y)
                for (short n = 1; n <= 4; ++n)
                {
                    // Same trial as the backward walk, on the other side of (x, y).
                    short px = (short)(x + n * dx);
                    short py = (short)(y + n * dy);
                    if (px > 14 || py < 0 || py > 14 || board[px][py] == lifeColor)
                        break;
                    if (board[px][py] != 0)
                        continue;

                    ExaminedPattern newEP = IfDropStoneAt(board, px, py, color);
                    int newLength = newEP.MaxValidLength;
                    if (newLength >= minLen)
                    {
                        FriendlyExaminedPattern newFP = newEP.Friendly;
                        switch (newFP)
                        {
                            case FriendlyExaminedPattern.Overline:
                            case FriendlyExaminedPattern.FiveInRow:
                            case FriendlyExaminedPattern.ActiveFour:
                            case FriendlyExaminedPattern.DoubleFour:
                                // found valid 5 in row
                                return true;

                            case FriendlyExaminedPattern.DoubleThree:
                            case FriendlyExaminedPattern.ThreeFour:
                            case FriendlyExaminedPattern.SingleFour:
                            case FriendlyExaminedPattern.SingleThree:
                                board[px][py] = dropColor;
                                ret = Defense(board, minLen, newEP, NumOfMoves + 1);
                                board[px][py] = 0;
                                if (ret == false)
                                    return true;
                                break;
                        }
                    }
                }
            }
            return false;	// all defensed or not enough offense
        }

        /// <summary>
        /// Answers whether the side of oldEP still wins after the other side, whose new stone and
        /// pattern are lastEP, replies with a counter-threat. True means oldEP's side keeps
        /// winning: either it can build a line longer than lastEP's from its own stone, or a stop
        /// point of lastEP's full-length lines lets it block and survive the follow-up checked by
        /// Offense and DefensiveOffense. Defense and FindBestMove take false as a successful
        /// defence.
        /// </summary>
        private static bool OffensiveDefense(short[][] board, int minLen, ExaminedPattern lastEP, ExaminedPattern oldEP, int NumOfMoves)
        {
            if (NumOfMoves > DEPTH)
                return false;

            int lenOfEP = lastEP.MaxValidLength;	// minLen <= maxLen
            StoneColor oppoColor = opponent(lastEP.color);
            bool isWhat = false;

            #region 绝对优攻~ 如冲4后使对方无正常防守，只能取己方之攻，如文章所示
            // A counter-threat of length n is outpaced if oldEP's side can build at least n + 1
            // from its stone. Example: against a four, oldEP's side needs a five. At five or more
            // no such outpacing is tried.
            if (lenOfEP < 5)
            {
                isWhat = Offense(board, oldEP.X, oldEP.Y, lenOfEP + 1, oldEP.color, NumOfMoves + 1);
                if (isWhat)
                    return true;
            }
            #endregion

            #region 相对优攻~ 4取最缓射3、而冲3取最远射冲3
            for (int i = 0; i < 4; i++)
            {
                if (lastEP.pattern[i] != null && lastEP.pattern[i].staticPattern.UsefulCount == lenOfEP)
                {
                    // 方向微调
                    short dx = 0, dy = 0;
                    switch (i)
                    {
                        case (int)TrendIndex.WE: dx = 0; dy = 1; break;
                        case (int)TrendIndex.NS: dx = 1; dy = 1; break;
                        case (int)TrendIndex.NW_SE: dx = 1; dy = 0; break;
                        case (int)TrendIndex.SW_NE: dx = 1; dy = -1; break;
                    }
                    short dv = lastEP.pattern[i].pos;
                    short startX = (short)(lastEP.X - dx * dv);
                    short startY = (short)(lastEP.Y - dy * dv);
                    int stopMask = lastEP.pattern[i].staticPattern.StopMask;
                    for (; stopMask != 0; stopMask >>= 4)
                    {
                        int stopPos = (stopMask & 0xF) - 1;
                        short px = (short)(startX + stopPos * dx);
                        short py = (short)(startY + stopPos * dy);
                        // oppoColor here is oldEP's side, so each trial places a blocking stone on
                        // a stop point of the counter-threat.
                        ExaminedPattern newEP = IfDropStoneAt(board, px, py, oppoColor);
                        int newLength = newEP.MaxValidLength;
                        // Blocks that make less than minLen for oldEP's side do not count, and
                        // banned blocks are skipped as well.
                        if (newLength >= minLen)
                        {
                            FriendlyExaminedPattern newFP = newEP.Friendly;
                            switch (newFP)
                            {
                                #region
                                case FriendlyExaminedPattern.OverLineProhibited:
                                case FriendlyExaminedPattern.DoubleThreeProhibited:
                                case FriendlyExaminedPattern.DoubleFourProhibited:
                                    break;

                                // A block that makes five, or an active or double four, wins for
                                // oldEP's side at once.
                                case FriendlyExaminedPattern.Overline:
                                case FriendlyExaminedPattern.FiveInRow:
                                case FriendlyExaminedPattern.ActiveFour:
                                case FriendlyExaminedPattern.DoubleFour:
                                    return true;

                                // A three-four block wins if lastEP's side then cannot make five
                                // from its stone and DefensiveOffense finds no hold for it against
                                // the new threat.
                                case FriendlyExaminedPattern.ThreeFour:
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, lastEP.X, lastEP.Y, 5, lastEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                    {
                                        board[px][py] = (short)oppoColor;
                                        isWhat = DefensiveOffense(board, minLen, newEP, oldEP, NumOfMoves + 1);
                                        board[px][py] = 0;
                                        if (isWhat == false)
                                            return true;
                                    }
                                    break;

                                // A single-four block is handled like a three-four, but when
                                // minLen is 3 and lastEP's side can still make a four from its
                                // stone, the level passed to DefensiveOffense rises to 4.
                                case FriendlyExaminedPattern.SingleFour:
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, lastEP.X, lastEP.Y, 5, lastEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                    {
                                        int offence = minLen;
                                        if (minLen == 3)
                                        {
                                            board[px][py] = (short)oppoColor;
                                            isWhat = Offense(board, lastEP.X, lastEP.Y, 4, lastEP.color, NumOfMoves + 1);
                                            board[px][py] = 0;
                                            if (isWhat)
                                                offence = 4;
                                        }
                                        board[px][py] = (short)oppoColor;
                                        isWhat = DefensiveOffense(board, offence, newEP, oldEP, NumOfMoves + 1);
                                        board[px][py] = 0;
                                        if (isWhat == false)
                                            return true;
                                    }
                                    break;

                                // A three-forming block wins if lastEP's side cannot answer with a
                                // four and DefensiveOffense finds no hold against the new three.
                                case FriendlyExaminedPattern.DoubleThree:
                                case FriendlyExaminedPattern.SingleThree:
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, lastEP.X, lastEP.Y, 4, lastEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                    {
                                        board[px][py] = (short)oppoColor;
                                        isWhat = DefensiveOffense(board, minLen, newEP, oldEP, NumOfMoves + 1);
                                        board[px][py] = 0;
                                        if (isWhat == false)
                                            return true;
                                    }
                                    break;
                                #endregion
                            }
                        }
                    }
                }
            }
            #endregion

            return false;	// all offense or not enough offense
        }

        /// <summary>
        /// Counterpart of OffensiveDefense with the roles swapped. lastEP is the blocking stone of
        /// oldEP's side, and the side opposing them tries each stop point of lastEP's full-length
        /// lines. For most patterns a stop point holds, and true is returned, when neither lastEP's
        /// stone nor oldEP's stone then gives their side a continuation at the required length.
        /// OffensiveDefense reads false as a win for oldEP's side. Past DEPTH it returns false.
        /// </summary>
        private static bool DefensiveOffense(short[][] board, int minLen, ExaminedPattern lastEP, ExaminedPattern oldEP, int NumOfMoves)
        {
            if (NumOfMoves > DEPTH)
                return false;

            // lenOfEP selects which of lastEP's lines are walked. Unlike OffensiveDefense, no
            // minLen filter is applied to the defending stone itself.
            int lenOfEP = lastEP.MaxValidLength;	// minLen <= maxLen
            StoneColor oppoColor = opponent(lastEP.color);
            bool isWhat = false;

            for (int i = 0; i < 4; i++)
            {
                if (lastEP.pattern[i] != null && lastEP.pattern[i].staticPattern.UsefulCount == lenOfEP)
                {
                    // 方向微调
                    short dx = 0, dy = 0;
                    switch (i)
                    {
                        case (int)TrendIndex.WE: dx = 0; dy = 1; break;
                        case (int)TrendIndex.NS: dx = 1; dy = 1; break;
                        case (int)TrendIndex.NW_SE: dx = 1; dy = 0; break;
                        case (int)TrendIndex.SW_NE: dx = 1; dy = -1; break;
                    }
                    short dv = lastEP.pattern[i].pos;
                    short startX = (short)(lastEP.X - dx * dv);
                    short startY = (short)(lastEP.Y - dy * dv);
                    int stopMask = lastEP.pattern[i].staticPattern.StopMask;
                    for (; stopMask != 0; stopMask >>= 4)
                    {
                        int stopPos = (stopMask & 0xF) - 1;
                        short px = (short)(startX + stopPos * dx);
                        short py = (short)(startY + stopPos * dy);

                        ExaminedPattern newEP = IfDropStoneAt(board, px, py, oppoColor);
                        FriendlyExaminedPattern newFP = newEP.Friendly;
                        switch (newFP)
                        {
                            #region
                            // Banned stones are skipped, and a five for the defending side ends
                            // the search with true.
                            case FriendlyExaminedPattern.OverLineProhibited:
                            case FriendlyExaminedPattern.DoubleThreeProhibited:
                            case FriendlyExaminedPattern.DoubleFourProhibited:
                                break;

                            case FriendlyExaminedPattern.Overline:
                            case FriendlyExaminedPattern.FiveInRow:
                                return true;

                            // An active or double four from the defender holds only if oldEP's
                            // side cannot beat it through OffensiveDefense at level 5 and cannot
                            // make five from either of its two stones.
                            case FriendlyExaminedPattern.ActiveFour:
                            case FriendlyExaminedPattern.DoubleFour:
                                board[px][py] = (short)oppoColor;
                                isWhat = OffensiveDefense(board, 5, newEP, oldEP, NumOfMoves + 1);
                                board[px][py] = 0;
                                if (isWhat == false)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, lastEP.X, lastEP.Y, 5, lastEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                    {
                                        board[px][py] = (short)oppoColor;
                                        isWhat = Offense(board, oldEP.X, oldEP.Y, 5, oldEP.color, NumOfMoves + 1);
                                        board[px][py] = 0;
                                        if (isWhat == false)
                                            return true;
                                    }
                                }
                                break;

                            // With minLen 3, a defending four that oldEP's side can still overcome
                            // through OffensiveDefense is rejected. Otherwise the point holds when
                            // oldEP's side cannot make five from either stone.
                            case FriendlyExaminedPattern.ThreeFour:
                            case FriendlyExaminedPattern.SingleFour:
                                if (minLen == 3)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = OffensiveDefense(board, minLen, newEP, oldEP, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat)
                                        break;
                                }
                                board[px][py] = (short)oppoColor;
                                isWhat = Offense(board, lastEP.X, lastEP.Y, 5, lastEP.color, NumOfMoves + 1);
                                board[px][py] = 0;
                                if (isWhat == false)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, oldEP.X, oldEP.Y, 5, oldEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                        return true;
                                }
                                break;

                            // Same shape for a defending three, except that the attacker's
                            // required length is at least 4: Math.Max raises a minLen of 3 to 4
                            // and leaves 5 as 5.
                            case FriendlyExaminedPattern.DoubleThree:
                            case FriendlyExaminedPattern.SingleThree:
                                if (minLen == 3)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = OffensiveDefense(board, minLen, newEP, oldEP, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat)
                                        break;
                                }
                                board[px][py] = (short)oppoColor;
                                isWhat = Offense(board, lastEP.X, lastEP.Y, Math.Max(minLen, 4), lastEP.color, NumOfMoves + 1);
                                board[px][py] = 0;
                                if (isWhat == false)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, oldEP.X, oldEP.Y, Math.Max(minLen, 4), oldEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                        return true;
                                }
                                break;
                            #endregion
                            default:
                                // A plain defending stone raises the required level from 3 to 4
                                // when the stone itself lets the defender win with a line of four.
                                // The point then holds if neither of the two stones of oldEP's
                                // side reaches that level.
                                int offence = minLen;
                                if (minLen == 3)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, px, py, 4, oppoColor, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat)
                                        offence = 4;
                                }
                                board[px][py] = (short)oppoColor;
                                isWhat = Offense(board, lastEP.X, lastEP.Y, offence, lastEP.color, NumOfMoves + 1);
                                board[px][py] = 0;
                                if (isWhat == false)
                                {
                                    board[px][py] = (short)oppoColor;
                                    isWhat = Offense(board, oldEP.X, oldEP.Y, offence, oldEP.color, NumOfMoves + 1);
                                    board[px][py] = 0;
                                    if (isWhat == false)
                                        return true;
                                }
                                break;
                        }
                    }
                }
            }
            return false;	// all offense or not enough offense
        }
        #endregion
    }
}
