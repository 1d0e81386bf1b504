/*
 * Holds a DTO naming the BoardManager; the constructor stores it and calls Initialize, and Dispose
 * drops the reference.
 */
using Templates.Games;
using UnityEngine;

namespace TrainBuilder
{
    public class LogicManagerDTO
    {
        public BoardManager BoardManager;
    }

    public class LogicManager : BaseManager
    {
        protected LogicManagerDTO _dto;

        public LogicManager(LogicManagerDTO dto)
        {
            this._dto = dto;
            // Initialize is virtual, so an override runs here before any subclass constructor
            // body.
            this.Initialize();
        }

        //---------------------------------------------------------------------
        // METHODS
        //---------------------------------------------------------------------

        public override void Initialize()
        {
            
        }

        public override void Dispose()
        {
            this._dto = null;
        }
    }
}
