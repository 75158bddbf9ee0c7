/*
 * Classifies a candidate move in a five-in-a-row game on a board indexed 0 to 14. Examine scans
 * the four lines through (X, Y) and packs each line window into two bits per cell. It matches
 * slices of that window against a per-colour table of shapes, keeping at most one Pattern per
 * direction. The object then lazily folds the four slots into one FriendlyExaminedPattern and a
 * MaxValidLength rank, with separate precedence when black plays under the static ban rules.
 * Estimate and StoneCount sum table values across directions, and GetImages maps the stones of the
 * deciding shapes back to board images through ChessBoard.StoneArray; patterns must be set before
 * any lazy getter runs, because the cached result is never recomputed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace Game.Five
{
    /// <summary>
    /// One examined cell and colour: holds up to one matched Pattern per direction and derives its
    /// classification, rank, score and stone images from them.
    /// </summary>
    public class ExaminedPattern
    {
        /// <summary>
        /// Two rows of shape definitions, chosen in Examine by colour value minus one; the masks
        /// compared there hold one two-bit board value per cell, with the lowest cell in the lowest
        /// bits, the same encoding Examine builds. Examine reaches entries only by fixed index
        /// ranges (0 to 2, 3, 4 to 7, 8 to 13, 14, 15 to 19, 20 to 29), so inserting or reordering
        /// entries changes which shapes are tried and in what priority, and both rows must keep the
        /// same order.
        /// </summary>
        private static StaticPattern[][] StaticPatterns = {   
            new StaticPattern[]{  // BLACK   0  0
                new StaticPattern(1365, 6 , 6 , 0 , 1193046 , 10 , 6 , FriendlyPatternName.Overline ),                 // XXXXXX
                new StaticPattern(1301, 6 , 5 , 4 , 74582 , 0 , 4 , FriendlyPatternName.Five ),                       // XXXOXX  
                new StaticPattern(1349, 6 , 5 , 3 , 74838 , 0 , 4 , FriendlyPatternName.Five ),                       // XXOXXX
                new StaticPattern(340 , 6 , 4 , 22 , 9029 , 0 , 4 , FriendlyPatternName.ActiveFour ),                 // 0XXXX0
                new StaticPattern(84 , 6 , 3 , 21 , 564 , 0 , 3 , FriendlyPatternName.ActiveThree ),                  // 0XXX00
                new StaticPattern(336 , 6 , 3 , 98 , 837 , 0 , 3 , FriendlyPatternName.ActiveThree ),                 // 00XXX0
                new StaticPattern(324 , 6 , 3 , 355 , 581 , 0 , 3 , FriendlyPatternName.ActiveThree ),                // 0X0XX0
                new StaticPattern(276 , 6 , 3 , 356 , 565 , 0 , 3 , FriendlyPatternName.ActiveThree ),                // 0XX0X0

                new StaticPattern(320 , 6 , 2 , 35 , 69 , 3 , 2 , FriendlyPatternName.None ),            // 000XX0
                new StaticPattern(272 , 6 , 2 , 36 , 53 , 2 , 2, FriendlyPatternName.None ),              // 00X0X0
                new StaticPattern(260, 6 , 2 , 52 , 37 , 1 , 2 , FriendlyPatternName.None ),             // 0X00X0
                new StaticPattern(80, 6 , 2 , 37 , 52 , 3 , 2 , FriendlyPatternName.None ),             // 00XX00
                new StaticPattern(68 , 6 , 2 , 53 , 36 , 2 , 2 , FriendlyPatternName.None ),             // 0X0X00
                new StaticPattern(20 , 6 , 2 , 84 , 35 , 3 , 2, FriendlyPatternName.None ),              // 0XX000

                new StaticPattern(341 , 5 , 5 , 0 , 74565 , 10 , 5 , FriendlyPatternName.FiveInRow ),               // XXXXX
                new StaticPattern(340 , 5 , 4 , 1 , 9029 , 0 , 4 , FriendlyPatternName.Four ),                      // OXXXX
                new StaticPattern(337 , 5 , 4 , 2 , 4933 , 0 , 4 , FriendlyPatternName.Four ),                      // XOXXX
                new StaticPattern(325 , 5 , 4 , 3 , 4677 , 0 , 4 , FriendlyPatternName.Four ),                      // XXOXX
                new StaticPattern(277 , 5 , 4 , 4 , 4661 , 0 , 4 , FriendlyPatternName.Four ),                      // XXXOX
                new StaticPattern(85 , 5 , 4 , 5 , 4660 , 0 , 4 , FriendlyPatternName.Four ),                       // XXXXO

                new StaticPattern(336 , 5 , 3 , 33 , 837 , 0 , 2 , FriendlyPatternName.Three ),                     // OOXXX
                new StaticPattern(324 , 5 , 3 , 19 , 581 , 0 , 2 , FriendlyPatternName.Three ),                     // OXOXX
                new StaticPattern(321 , 5 , 3 , 35 , 325 , 0 , 2 , FriendlyPatternName.Three ),                     // XOOXX
                new StaticPattern(276 , 5 , 3 , 20 , 565 , 0 , 2 , FriendlyPatternName.Three ),                     // OXXOX
                new StaticPattern(273 , 5 , 3 , 36 , 309 , 0 , 2 , FriendlyPatternName.Three ),                     // XOXOX
                new StaticPattern(261 , 5 , 3 , 52 , 293 , 0 , 2 , FriendlyPatternName.Three ),                     // XXOOX 
                new StaticPattern(84 , 5 , 3 , 21 , 564 , 0 , 2 , FriendlyPatternName.Three ),                      // OXXXO
                new StaticPattern(81 , 5 , 3 , 37 , 308 , 0 , 2 , FriendlyPatternName.Three ),                      // XOXXO
                new StaticPattern(69 , 5 , 3 , 53 , 292 , 0 , 2 , FriendlyPatternName.Three ),                     // XXOXO
                new StaticPattern(21 , 5 , 3 , 84 , 291 , 0 , 2  , FriendlyPatternName.Three )                      // XXXOO
            }
            ,
            new StaticPattern[]{  // WHITE  1  1
                new StaticPattern(2730 , 6 , 6 , 0 , 1193046 , 10 , 6 , FriendlyPatternName.Overline ),                 // XXXXXX
                new StaticPattern(2602 , 6 , 5 , 4 , 74582 , 0 , 4 , FriendlyPatternName.Five ),                       // XXXOXX  
                new StaticPattern(2698 , 6 , 5 , 3 , 74838 , 0 , 4 , FriendlyPatternName.Five ),                       // XXOXXX
                new StaticPattern(680 , 6 , 4 , 22 , 9029 , 0 , 4 , FriendlyPatternName.ActiveFour ),                 // 0XXXX0
                new StaticPattern(168 , 6 , 3 , 21 , 564 , 0 , 3 , FriendlyPatternName.ActiveThree ),                  // 0XXX00
                new StaticPattern(672 , 6 , 3 , 98 , 837 , 0 , 3 , FriendlyPatternName.ActiveThree ),                 // 00XXX0
                new StaticPattern(648 , 6 , 3 , 355 , 581 , 0 , 3 , FriendlyPatternName.ActiveThree ),                // 0X0XX0
                new StaticPattern(552 , 6 , 3 , 356 , 565 , 0 , 3 , FriendlyPatternName.ActiveThree ),                // 0XX0X0
 
                new StaticPattern(640 , 6 , 2 , 35 , 69 , 3 , 2 , FriendlyPatternName.None ),            // 000XX0
                new StaticPattern(544 , 6 , 2 , 36 , 53 , 2 , 2, FriendlyPatternName.None ),              // 00X0X0
                new StaticPattern(520, 6 , 2 , 52 , 37 , 1 , 2 , FriendlyPatternName.None ),             // 0X00X0
                new StaticPattern(160, 6 , 2 , 37 , 52 , 3 , 2 , FriendlyPatternName.None ),             // 00XX00
                new StaticPattern(136 , 6 , 2 , 53 , 36 , 2 , 2 , FriendlyPatternName.None ),             // 0X0X00
                new StaticPattern(40 , 6 , 2 , 84 , 35 , 3 , 2, FriendlyPatternName.None ),              // 0XX000
 
                new StaticPattern(682 , 5 , 5 , 0 , 74565 , 10 , 5 , FriendlyPatternName.FiveInRow ),               // XXXXX
                new StaticPattern(680 , 5 , 4 , 1 , 9029 , 0 , 4 , FriendlyPatternName.Four ),                      // OXXXX
                new StaticPattern(674 , 5 , 4 , 2 , 4933 , 0 , 4 , FriendlyPatternName.Four ),                      // XOXXX
                new StaticPattern(650 , 5 , 4 , 3 , 4677 , 0 , 4 , FriendlyPatternName.Four ),                      // XXOXX
                new StaticPattern(554, 5 , 4 , 4 , 4661 , 0 , 4 , FriendlyPatternName.Four ),                      // XXXOX
                new StaticPattern(170 , 5 , 4 , 5 , 4660 , 0 , 4 , FriendlyPatternName.Four ),                       // XXXXO
 
                new StaticPattern(672 , 5 , 3 , 33 , 837 , 0 , 2 , FriendlyPatternName.Three ),                     // OOXXX
                new StaticPattern(648 , 5 , 3 , 19 , 581 , 0 , 2 , FriendlyPatternName.Three ),                     // OXOXX
                new StaticPattern(642 , 5 , 3 , 35 , 325 , 0 , 2 , FriendlyPatternName.Three ),                     // XOOXX
                new StaticPattern(552 , 5 , 3 , 20 , 565 , 0 , 2 , FriendlyPatternName.Three ),                     // OXXOX
                new StaticPattern(546 , 5 , 3 , 36 , 309 , 0 , 2 , FriendlyPatternName.Three ),                     // XOXOX
                new StaticPattern(522 , 5 , 3 , 52 , 293 , 0 , 2 , FriendlyPatternName.Three ),                     // XXOOX 
                new StaticPattern(168 , 5 , 3 , 21 , 564 , 0 , 2 , FriendlyPatternName.Three ),                      // OXXXO
                new StaticPattern(162 , 5 , 3 , 37 , 308 , 0 , 2 , FriendlyPatternName.Three ),                      // XOXXO
                new StaticPattern(138 , 5 , 3 , 53 , 292 , 0 , 2 , FriendlyPatternName.Three ),                     // XXOXO
                new StaticPattern(42 , 5 , 3 , 84 , 291 , 0 , 2  , FriendlyPatternName.Three )                      // XXXOO
            }
        };

        /// <summary>
        /// Reading this property runs Determine on first use, so it reflects only the patterns
        /// present at that moment; the value is 6 for an overline, 5 for five in a row, 4 for any
        /// four result, 3 for three results, 0 for the three prohibited results and 1 otherwise.
        /// </summary>
        public int MaxValidLength { get { if (!finalized) Determine(); return mMaxValidLength; } }



        /// <summary>
        /// This includes patterns which were existing and placed the final X on the sequence
        /// 
        /// Any pattern Directions in the following patterns
        /// will be allocated to the direction
        /// </summary>
        public Pattern[] pattern = new Pattern[4]; // directions of pattern search

        /// <summary>
        /// Cached classification, valid only once finalized is true; None is just the starting
        /// value.
        /// </summary>
        private FriendlyExaminedPattern mFriendly = FriendlyExaminedPattern.None;
        /// <summary>
        /// Computed lazily like MaxValidLength; the first read freezes the result.
        /// </summary>
        public FriendlyExaminedPattern Friendly { get { if (!finalized) Determine(); return mFriendly; } }

        /// <summary>
        /// Starts at 1, the same value Determine assigns when no counted shape is recognised.
        /// </summary>
        private int mMaxValidLength = 1;

        /// <summary>
        /// Static, so switching it changes how every instance classifies black moves, but only for
        /// instances not yet finalized.
        /// </summary>
        public static bool UseBanRules = false;



        /// <summary>
        /// Coordinates of the examined cell; Examine reads board[X][Y], so X selects the outer
        /// array.
        /// </summary>
        public short X, Y;
        /// <summary>
        /// Colour whose shapes are searched; Examine casts it to short to compare with board cell
        /// values and to pick the table row.
        /// </summary>
        public StoneColor color;

        // constructor
        public ExaminedPattern(short X, short Y, StoneColor color)
        {
            // Clears all four direction slots; a null slot means no shape was matched in that
            // direction, and every consumer checks for null before use.
            int i = 0;
            while (i < 4)
            {
                pattern[i] = null;
                i++;
            }
            this.X = X;
            this.Y = Y;
            this.color = color;

            // A fresh object has no cached classification, so the first lazy read will run
            // Determine.
            finalized = false;
        }

        public void SetPattern(int direction, Pattern p)
        {
            // Replaces any earlier match for that direction, where direction is 0 to 3 in the
            // order Examine and GetImages use. It does not clear finalized, so calling it after a
            // lazy getter leaves the cached result unchanged.
            pattern[direction] = p;
        }


        #region HELPERS

        /// <summary>
        /// FriendlyPattern
        /// Determines the pattern of the move on the board
        /// </summary>
        /// <returns>FriendlyExaminedPattern</returns>
        private FriendlyExaminedPattern FriendlyPattern()
        {

            // The restrictions apply only to black and only while the static UseBanRules flag is
            // on; white, or black with the flag off, goes to the second branch.
            if (UseBanRules && color == StoneColor.Black)
            {
                bool overline = false;
                bool activeFour = false;
                int threes = 0;
                int fours = 0;

                // One pass gathers counts over all four directions; an ActiveFour also counts as a
                // four, so an open four plus any other four already makes a double four.
                for (int i = 0; i < 4; i++)
                {

                    if (pattern[i] != null)
                    {
                        StaticPattern p = pattern[i].staticPattern;

                        switch (p.friendly)
                        {
                            case FriendlyPatternName.Overline:
                                overline = true;
                                break;
                            // A five returns at once, before the overline flag is looked at, so
                            // five in a row in any direction wins over an overline in another.
                            case FriendlyPatternName.FiveInRow:
                                return FriendlyExaminedPattern.FiveInRow;
                            case FriendlyPatternName.ActiveFour:
                                activeFour = true;
                                fours++;
                                break;
                            case FriendlyPatternName.Four:
                            case FriendlyPatternName.Five:
                                fours++;
                                break;
                            case FriendlyPatternName.ActiveThree:
                                threes++;
                                break;
                        }

                    }
                }
                // After the scan the prohibited results come first, in the order overline, double
                // four, double three, ahead of every winning shape.
                if (overline)
                {
                    // OverLineProhibited
                    return FriendlyExaminedPattern.OverLineProhibited;
                }

                if (fours > 1)
                {
                    // DoubleFourProhibited
                    return FriendlyExaminedPattern.DoubleFourProhibited;
                }
                if (threes > 1)
                {
                    // DoubleThreeProhibited
                    return FriendlyExaminedPattern.DoubleThreeProhibited;
                }
                // An ActiveFour with one ActiveThree returns here: fours is 1 and threes is 1, so
                // the ThreeFour test below is never reached for that case.
                if (activeFour)
                {
                    // ActiveFour
                    return FriendlyExaminedPattern.ActiveFour;
                }
                // Reached only without an active four, for example one Four or Five shape plus one
                // ActiveThree.
                if (fours == 1 && threes == 1)
                {
                    // ThreeFour
                    return FriendlyExaminedPattern.ThreeFour;
                }
                if (fours > 0)
                {
                    // SingleFour
                    return FriendlyExaminedPattern.SingleFour;
                }
                if (threes > 0)
                {
                    // SingleThree
                    return FriendlyExaminedPattern.SingleThree;
                }

            }
            else
            {
                // Without ban rules nothing is prohibited; double shapes become ordinary results.
                int fours = 0;
                int threes = 0;
                bool fiveInRow = false;

                // An overline anywhere returns immediately, so in this branch it outranks five in
                // a row, the reverse of the ban branch.
                for (int i = 0; i < 4; i++)
                {
                    if (pattern[i] != null && pattern[i].staticPattern.friendly == FriendlyPatternName.Overline) 
                        return FriendlyExaminedPattern.Overline;

                    if (pattern[i] != null && pattern[i].staticPattern.friendly == FriendlyPatternName.FiveInRow)
                        fiveInRow = true;
                }
                if (fiveInRow) return FriendlyExaminedPattern.FiveInRow;

                // Second pass: an ActiveFour returns at once regardless of other directions, Four
                // and the gapped Five shapes count as fours, and only ActiveThree counts as a
                // three, so plain Three entries never change the result in either branch.
                for (int i = 0; i < 4; i++)
                {
                    if (pattern[i] != null)
                    {
                        StaticPattern p = pattern[i].staticPattern;

                        if (p.friendly == FriendlyPatternName.ActiveFour)
                        {
                            return FriendlyExaminedPattern.ActiveFour;
                        }
                        if (p.friendly == FriendlyPatternName.Four || p.friendly == FriendlyPatternName.Five)
                        {
                            fours++;
                        }
                        if (p.friendly == FriendlyPatternName.ActiveThree)
                        {
                            threes++;
                        }
                    }

                }

                // Order matters: two fours give DoubleFour even when a three is present, and a
                // four with a three ranks above two threes.
                if (fours > 1) { return FriendlyExaminedPattern.DoubleFour; }
                if (fours > 0 && threes > 0) { return FriendlyExaminedPattern.ThreeFour; }
                if (threes > 1) { return FriendlyExaminedPattern.DoubleThree; }
                if (fours > 0) { return FriendlyExaminedPattern.SingleFour; }
                if (threes > 0) { return FriendlyExaminedPattern.SingleThree; }
            }

            // Reached when no counted shape exists, including when every slot is null.
            return FriendlyExaminedPattern.None;
        }
        #endregion

        #region STATIC INVOCATION

        /// <summary>
        /// Builds a fresh ExaminedPattern for a stone of the given colour at (X, Y) without writing
        /// to the board. For each direction it grows a window up to four cells each way, packs it
        /// into a mask and tries table shapes from strongest to weakest, keeping the first hit.
        /// </summary>
        public static ExaminedPattern Examine(short[][] board, short X, short Y, StoneColor color)
        {
            // Cells equal to 0 are passable and any other value that differs from this one stops a
            // scan; this value minus one also selects the table row.
            short AI_Stone = (short)color;
            ExaminedPattern examinedPattern = new ExaminedPattern(X, Y, color);

            for (int i = 0; i < 4; i++)
            {
                short dirX = 0, dirY = 0;
                bool foundPattern = false;

                // Directions are (0,1), (1,1), (1,0) and (1,-1); dirX is never negative, which is
                // why each scan below checks only one X bound.
                switch (i)
                {
                    case 0:
                        dirX = 0;
                        dirY = 1;
                        break;
                    case 1: // diagonal 1
                        dirX = 1;
                        dirY = 1;
                        break;
                    case 2:
                        dirX = 1;
                        dirY = 0;
                        break;
                    case 3: // diagonal 2
                        dirX = 1;
                        dirY = -1;
                        break;
                }

                // patternLength counts own stones in the whole window, starting at 1 for the
                // examined cell whatever the board holds there.
                short i1 = 0;
                short patternLength = 1;

                // Backward scan over up to four cells: empty cells extend the window without
                // adding to patternLength, and an opponent stone or the edge stops it before i1 is
                // incremented, so i1 ends as the number of cells accepted behind.
                while (i1 < 4)
                {
                    int pointX = X - ((i1 + 1) * dirX);
                    int pointY = Y - ((i1 + 1) * dirY);

                    // Moving backward X only decreases, so the upper X bound cannot be crossed
                    // here, while Y can move either way on the (1,-1) line.
                    if (pointX < 0 || pointY < 0 || pointY > 14) break;

                    short stoneValue = board[pointX][pointY];

                    if (stoneValue == AI_Stone)
                    {
                        patternLength++;
                    }
                    else if (stoneValue != 0)
                    {
                        break; // hit not our color not empty
                    }

                    i1++;
                }

                short i2 = 0;
                // Forward scan mirrors the backward one, leaving i2 as the number of cells
                // accepted ahead.
                while (i2 < 4)
                {
                    int pointX = X + ((i2 + 1) * dirX);
                    int pointY = Y + ((i2 + 1) * dirY);

                    // Moving forward X only grows, so only the upper X bound needs checking.
                    if (pointX > 14 || pointY < 0 || pointY > 14) break;

                    short stoneValue = board[pointX][pointY];

                    if (stoneValue == AI_Stone)
                    {
                        patternLength++;
                    }
                    else if (stoneValue != 0)
                    {
                        break; // hit not our color not empty
                    }
                    i2++;
                }


                // Window length runs from 1 to 9 cells; for example i1 = 2 and i2 = 4 give 7 cells
                // with the examined cell at index 2.
                short fullLength = (short)(i1 + i2 + 1);

                // A window shorter than five cells cannot hold any table shape, and a lone stone
                // has none either, so such directions keep a null slot.
                if (fullLength >= 5 && patternLength >= 2)
                {
                    // (point, point2) is the window's first cell, i1 steps behind the examined
                    // cell.
                    short point = (short)(X - (i1 * dirX));
                    short point2 = (short)(Y - (i1 * dirY));

                    int patternMask = 0;
                    for (int l = 0; l < fullLength; l++)
                    {
                        // Cell l lands in bits 2l and 2l+1, so cell 0 is the lowest pair; with at
                        // most 9 cells the mask fits in 18 bits. The examined cell's own board
                        // value is read here too.
                        patternMask |= board[point + (l * dirX)][point2 + (l * dirY)] << (l << 1);   // Shift For add 0 pads
                    }

                    // Row index is colour value minus one, matching the BLACK and WHITE rows of
                    // StaticPatterns.
                    StaticPattern[] staticPatternCollection = StaticPatterns[AI_Stone - 1];

                    if (patternLength >= 5)
                    {
                        // Six-cell tests: z slides the slice start along the window, shifting two
                        // bits per cell, and 4095 keeps exactly six cells. A 5-cell window runs no
                        // iterations, and entries 0 to 2 are only tried with at least five own
                        // stones.
                        for (short z = 0; !foundPattern && z <= fullLength - 6; z++)
                        {
                            int testMask = patternMask >> (z << 1);
                            testMask &= 4095;

                            for (int p = 0; p < 3; p++)
                            {
                                if (staticPatternCollection[p].Mask == testMask)
                                {
                                    // pos is the examined cell's index inside the matched slice:
                                    // the cell sits at i1 in the window and the slice starts at z,
                                    // so i1 = 3 and z = 1 give 2. GetImages steps back by this
                                    // amount.
                                    examinedPattern.SetPattern(i, new Pattern(staticPatternCollection[p], (short)(i1 - z)));
                                    foundPattern = true; break;
                                }
                            }
                        }
                    }

                    if (patternLength >= 4 && !foundPattern)
                    {
                        // Entry 14 is five cells long but is compared after a six-cell mask, so
                        // the cell after the five must read zero; past the window's end the shift
                        // supplies zeros, and an own stone there would already have matched an
                        // overline above.
                        for (short z = 0; !foundPattern && z <= fullLength - 5; z++)
                        {
                            int testMask = patternMask >> (z << 1);
                            testMask &= 4095;
                            if (staticPatternCollection[14].Mask == testMask)
                            {
                                examinedPattern.SetPattern(i, new Pattern(staticPatternCollection[14], (short)(i1 - z)));
                                foundPattern = true;
                                break;
                            }
                        }
                        // An open four is tried only after a five fails, in six-cell slices, so a
                        // line holding both reports the five.
                        for (short z = 0; !foundPattern && z <= fullLength - 6; z++)
                        {
                            int testMask = patternMask >> (z << 1);
                            testMask &= 4095;
                            if (staticPatternCollection[3].Mask == testMask)
                            {
                                examinedPattern.SetPattern(i, new Pattern(staticPatternCollection[3], (short)(i1 - z)));
                                foundPattern = true; break;
                            }
                        }
                    }


                    // Entries 15 to 19 use a five-cell mask (1023), so unlike entry 14 the cell
                    // after the slice is ignored.
                    if (patternLength >= 4 && !foundPattern)
                    {
                        for (short z = 0; !foundPattern && z <= fullLength - 5; z++)
                        {
                            int testMask = patternMask >> (z << 1);
                            testMask &= 1023;

                            for (int p = 15; p < 20; p++)
                            {
                                if (staticPatternCollection[p].Mask == testMask)
                                {
                                    examinedPattern.SetPattern(i, new Pattern(staticPatternCollection[p], (short)(i1 - z)));
                                    foundPattern = true; break;
                                }
                                if (foundPattern) break;
                            }
                        }


                    }
                    // With three or more stones, open threes (entries 4 to 7, six cells) are
                    // preferred to the closed threes tried next.
                    if (patternLength >= 3 && !foundPattern)
                    {

                        for (short z = 0; !foundPattern && z <= fullLength - 6; z++)
                        {
                            int testMask = patternMask >> (z << 1);

                            testMask &= 4095;

                            for (int p = 4; p < 8; p++)
                            {
                                if (staticPatternCollection[p].Mask == testMask)
                                {
                                    examinedPattern.SetPattern(i, new Pattern(staticPatternCollection[p], (short)(i1 - z)));
                                    foundPattern = true; break;
                                }
                            }
                        }
                    }



                    // Entries 20 to 29 are five cells long but masked with 4095, so the sixth cell
                    // must read zero as well; they carry the name Three, which FriendlyPattern
                    // ignores but Estimate and StoneCount still add.
                    if (patternLength >= 3 && !foundPattern)
                    {
                        for (short z = 0; !foundPattern && z <= fullLength - 5; z++)
                        {
                            int testMask = patternMask >> (z << 1);
                            testMask &= 4095;

                            for (int p = 20; p < 30; p++)
                            {
                                if (staticPatternCollection[p].Mask == testMask)
                                {
                                    examinedPattern.SetPattern(i, new Pattern(staticPatternCollection[p], (short)(i1 - z)));
                                    foundPattern = true; break;
                                }
                            }
                        }
                    }

                    // Last resort for two or more stones: six-cell two-stone shapes (entries 8 to
                    // 13), named None yet still scored by Estimate.
                    if (patternLength >= 2 && !foundPattern)
                    {
                        for (short z = 0; !foundPattern && z <= fullLength - 6; z++)
                        {
                            int testMask = patternMask >> (z << 1);
                            testMask &= 4095;

                            for (int p = 8; p < 14; p++)
                            {
                                if (staticPatternCollection[p].Mask == testMask)
                                {
                                    examinedPattern.SetPattern(i, new Pattern(staticPatternCollection[p], (short)(i1 - z)));
                                    foundPattern = true; break;
                                }
                            }
                        }
                    }
                }
            }

            // Directions with no match stay null; finalized is still false, so classification
            // happens on first read.
            return examinedPattern;
        }
        #endregion

        #region DETERMINED
        /// <summary>
        /// Set by Determine and never cleared, so the first lazy read fixes mFriendly and
        /// mMaxValidLength for the object's lifetime.
        /// </summary>
        private bool finalized = false;
        /// <summary>
        /// Runs FriendlyPattern once and ranks the result; prohibited moves rank 0, below the
        /// default 1 given to a move with no counted shape.
        /// </summary>
        private void Determine()
        {
            mFriendly = FriendlyPattern();
            switch (mFriendly)
            {
                case FriendlyExaminedPattern.Overline: mMaxValidLength = 6; break;
                case FriendlyExaminedPattern.FiveInRow: mMaxValidLength = 5; break;
                case FriendlyExaminedPattern.ActiveFour: mMaxValidLength = 4; break;
                case FriendlyExaminedPattern.DoubleFour: mMaxValidLength = 4; break;
                case FriendlyExaminedPattern.ThreeFour: mMaxValidLength = 4; break;
                case FriendlyExaminedPattern.SingleFour: mMaxValidLength = 4; break;
                case FriendlyExaminedPattern.DoubleThree: mMaxValidLength = 3; break;
                case FriendlyExaminedPattern.SingleThree: mMaxValidLength = 3; break;
                case FriendlyExaminedPattern.OverLineProhibited: mMaxValidLength = 0; break;
                case FriendlyExaminedPattern.DoubleThreeProhibited: mMaxValidLength = 0; break;
                case FriendlyExaminedPattern.DoubleFourProhibited: mMaxValidLength = 0; break;
                default: mMaxValidLength = 1; break;
            }
            finalized = true;
        }
        #endregion

        #region COUNTS
        /// <summary>
        /// Counts the estimated patterns strength
        /// </summary>
        /// <returns>Returns estimated patterns strength</returns>
        public int Estimate()
        {
            // Starts at 1 so a move with no shapes still scores above zero; for example, two
            // directions with scores 4 and 2 give 7. Every non-null slot adds, including None and
            // Three entries that FriendlyPattern ignores.
            int estimation = 1;

            for (int i = 0; i < pattern.Length; i++)
            {
                Pattern p;

                if ((p = pattern[i]) != null)
                {
                    estimation += p.staticPattern.Score;
                }
            }

            return estimation;
        }

        /// <summary>
        /// Counts the number of stones surrounding the focus of the examination
        /// </summary>
        /// <returns>The number of stones in the collective strength</returns>
        public int StoneCount()
        {
            int stones = 1; // include the one being placed

            for (int i = 0; i < pattern.Length; i++)
            {
                Pattern p;

                if ((p = pattern[i]) != null)
                {
                    // Each pattern's stone count includes the examined stone, so one is taken off
                    // per direction to count it once; shapes of 3 and 4 stones in two directions
                    // give 1 + 2 + 3 = 6.
                    stones = stones + p.staticPattern.StoneCount - 1;
                }
            }

            return stones;
        }
        #endregion

        #region UI
        /// <summary>
        /// Returns the images of the stones forming the deciding shapes; only Overline,
        /// OverLineProhibited, FiveInRow, DoubleFourProhibited and DoubleThreeProhibited leave any
        /// budget, so every other result gives an empty list.
        /// </summary>
        public List<Image> GetImages()
        {
            if (!finalized) Determine();
            // Budget of patterns to show, indexed by UsefulCount minus one; for example
            // DoubleFourProhibited allows two patterns whose UsefulCount is 4.
            int[] usefulCounts = { 0 , 0 , 0 , 0 , 0 , 0 };
            switch (mFriendly)
            {
                case FriendlyExaminedPattern.Overline:
                case FriendlyExaminedPattern.OverLineProhibited:
                    usefulCounts[5] = 1;  break;
                case FriendlyExaminedPattern.FiveInRow: usefulCounts[4] = 1;  break;
                case FriendlyExaminedPattern.DoubleFourProhibited: usefulCounts[3] = 2; break;
                case FriendlyExaminedPattern.DoubleThreeProhibited: usefulCounts[2] = 2; break;
            }
            List<Image> images = new List<Image>();
            for (int i = 0; i < 4; i++)
            {
                Pattern p = this.pattern[i];
                if (p != null)
                {
                    int useful = p.staticPattern.UsefulCount;
                    // A pattern is drawn only while its UsefulCount slot still has budget, so
                    // directions are taken in order 0 to 3 until it runs out.
                    if (usefulCounts[useful - 1] != 0)
                    {
                        usefulCounts[useful - 1]--;
                        int directionX = 0, directionY = 0;
                        switch(i)
                        {
                            case 0: directionX = 0; directionY = 1; break;
                            case 1: directionX = 1; directionY = 1; break;
                            case 2: directionX = 1; directionY = 0; break;
                            case 3: directionX = 1; directionY = -1; break;                            
                        }
                        // pos from Examine is the examined cell's offset inside the matched slice,
                        // so stepping back by it along the direction gives the slice's first cell.
                        short all = p.pos;
                        short startX = (short)(X - directionX * all);
                        short startY = (short)(Y - directionY * all);
                        // GoMask holds cell offsets one per four-bit nibble, lowest first, each
                        // stored plus one so that a zero nibble ends the walk; a nibble of 3 means
                        // the cell two steps from the slice start.
                        int go = p.staticPattern.GoMask;
                        while(go != 0)
                        {
                            int parm = (go & 15) - 1;
                            short x = (short)(startX + parm * directionX);
                            short y = (short)(startY + parm * directionY);
                            go >>= 4;
                            DropStoneMove d = ChessBoard.StoneArray[x, y];
                            // The Contains check keeps a stone shared by two drawn shapes from
                            // being added twice.
                            if (!images.Contains(d.IMG)) images.Add(d.IMG);
                        }
                    }
                }
            }
            return images;
        }
        #endregion

    }
}
