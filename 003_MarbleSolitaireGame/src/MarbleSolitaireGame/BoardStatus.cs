using System.Collections.Generic;

namespace MarbleSolitaireGame
{
    /// <summary>
    /// What the board holds at one moment: the coordinates of the slots that carry a marble.
    /// </summary>
    public class BoardStatus
    {
        private readonly List<BoardCoords> _busySlots;

        public BoardStatus(IEnumerable<BoardCoords> busySlots)
        {
            _busySlots = new List<BoardCoords>(busySlots);
        }

        public IEnumerable<BoardCoords> GetBusySlots => _busySlots;

        public int GetBusySlotsCount => _busySlots.Count;
    }
}
