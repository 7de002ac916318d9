/*
 * Declares the shared gameplay vocabulary: a top-level match limit, match settings under Data,
 * progression and tile state under State, and presentation options under UI. Apart from the
 * ITileState contract, every type here is an enum, numbered implicitly from zero unless values are
 * given explicitly.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;

namespace WordsArePower
{
    public enum MatchLimit { Normal, Short, Infinite }

    namespace Data
    {
        public enum Variation
        {
            TrickQuestions,
            Verbosity,
            Flattery,
            Intimidate,
            LostInTranslation,
            MemoryJog,
            FormalAddress,
            HotTopic,
        }
        public enum MatchMode
        {
            None,
            Classic,
            Tumble,
            Interrogation,
            Decision,
            Lie,
            Convince,
        }

        public enum PowerUpType
        {
            Redraw,
            BestMove,
            BonusMultipliers,
            BonusBombs,
            MoreRackSpace
        }

        public enum AssetPosition { Left, Center, Right }

        public enum Limitator { Tiles, Time, Turns }
        public enum TargetMode { ScoreBased, LimitBased }
    }

    namespace State
    {
        public enum ResearchStatus {
            WaitingToStart,
            Researching,
            WaitingToCollect,
            Collected,
            /// <summary>
            /// Completed sits after Collected, so it takes value 4; code that still names it
            /// compiles with an obsolete warning.
            /// </summary>
            [System.Obsolete("Use Collected")]
            Completed,
        }
        public enum StartResearchResult { Success, NotReady, NotEnoughStars }

        public enum SuperEndingStatus { None, Locked, Unlocked }

        public enum PowerUpStatus { Locked, TutorialPending, Ready }

        public enum ActivityStatus { Invisible, Locked, Ready, Attempted, GoalReached, GoalMaxed, Consumed }

        public enum GoalStatus { NoGoal, NotAchieved, Achieved }

        public enum CharacterType { Female, Male }

        public enum TileModifier {
            None, Coin, Bomb
        }

        /// <summary>
        /// Code holding only this interface may reassign ID, Letter and lock state, but can only
        /// read Value and TileModifier.
        /// </summary>
        public interface ITileState
        {
            string ID { get; set; }
            string Letter { get; set; }
            int Value { get; }
            TileModifier TileModifier { get; }
            bool IsLocked { get; set; }
        }
        public enum CellModifier { None, DoubleWord, Blocked, Coin, Ticket }
        public enum Quadrant { None, A, B }
    }

    namespace UI
    {
        public enum MatchFlow { Playing, Restarting, Quitting }
        public enum PlayMode { AnimateFromStart, AnimateFromCurrent, JumpTo }
        /// <summary>
        /// Because None is -1, Facebook is 0, so an unassigned PopupIcon field defaults to Facebook
        /// rather than None.
        /// </summary>
        public enum PopupIcon { None = -1, Facebook, Energy, Diamond, Stars, Coins }
        public enum TileAnimation { None, Snap, Slide, Fall }
        /// <summary>
        /// Each member is a distinct bit (1, 2, 4, 8), so parts combine with bitwise OR; for
        /// example, ValidWords | Fog gives 5.
        /// </summary>
        internal enum UiPart { ValidWords = 1, Buttons = 1 << 1, Fog = 1 << 2, PendingPoints = 1 << 3 }
        
        public enum HighlightMode { Glow, Burst }
    }
}
