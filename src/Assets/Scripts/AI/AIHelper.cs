/*
 * Runs AI decisions for one player against a logic copy of the live board. Bid values and the
 * preferred starting player are computed synchronously. A full turn is computed on a worker thread
 * started from a coroutine, which polls a volatile flag and then raises
 * OnAIPlayerTurnCalculationReady. Each request stores its board copy in the single boardCopy field
 * and destroys it when done. Region references in the computed moves are mapped back from the copy
 * to the live board before the event fires.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class AIHelper : MonoBehaviour {

    public delegate void OnAIPlayerTurnCalculationReadyHandler(object sender, int playerId, ComplexPlayerTurnInfo playerTurnInfo);
    public event OnAIPlayerTurnCalculationReadyHandler OnAIPlayerTurnCalculationReady;

    /// <summary>
    /// The coroutine sets this flag and the worker thread clears it. It is volatile so the
    /// WaitWhile check on Unity's thread sees the worker's write.
    /// </summary>
    private volatile bool aiThreadRunning = false;

    private Board boardCopy;

    /// <summary>
    /// The worker thread writes this value, and the coroutine reads it only after aiThreadRunning
    /// drops to false.
    /// </summary>
    private ComplexPlayerTurnInfo returnedMove;

    public int GetPreferredStartPlayer(int playerId) {
        int preferedStart = 0;
        boardCopy = GameState.GameStateInstance.Board.GetLogicCopyOfBoard();
        AIAlgorithmer aiSystem = getAIAlgorithmerForPlayerAndBoard(playerId, boardCopy);
        if (aiSystem != null) {
            preferedStart = aiSystem.getPreferredStartPlayer();
        }
        destoryInstanceOfBoardCopy();

        return preferedStart;
    }
    public int GetBidValue(int playerId) {
        int bidValue = 0;
        boardCopy = GameState.GameStateInstance.Board.GetLogicCopyOfBoard();
        AIAlgorithmer aiSystem = getAIAlgorithmerForPlayerAndBoard(playerId, boardCopy);
        if (aiSystem != null) {
            bidValue = aiSystem.getBidValue();
        }
        destoryInstanceOfBoardCopy();

        return bidValue;
    }

    /// <summary>
    /// Returns false if a calculation is already running or no AI exists for the player's type; in
    /// that case any copy made is destroyed at once. Otherwise the coroutine destroys the copy
    /// after raising the event.
    /// </summary>
    public bool RequestComplexPlayerTurnInfoForPlayer(int playerId) {
        bool calculationRequestAccepted=false;
        if (!aiThreadRunning) {
            boardCopy = GameState.GameStateInstance.Board.GetLogicCopyOfBoard();
            AIAlgorithmer aiSystem = getAIAlgorithmerForPlayerAndBoard(playerId, boardCopy);
            if (aiSystem == null) {
                destoryInstanceOfBoardCopy();
            } else {                
                StartCoroutine(proceedAIGetMoveCalculation(playerId, aiSystem));
                calculationRequestAccepted = true;
            }
        }
        return calculationRequestAccepted;
    }

    private IEnumerator proceedAIGetMoveCalculation(int playerId, AIAlgorithmer algorithmer) {

        aiThreadRunning = true;
        returnedMove = null;
        Thread m_Thread = new Thread(() => { getMove(algorithmer); aiThreadRunning = false; });
        m_Thread.Start();

        // WaitWhile is checked once per frame on Unity's main thread, so event handlers run there
        // and not on the worker thread.
        yield return new WaitWhile(() => { return aiThreadRunning; });
        if (OnAIPlayerTurnCalculationReady!=null) {
            OnAIPlayerTurnCalculationReady(this, playerId, returnedMove);
        }
        destoryInstanceOfBoardCopy();
    }

    /// <summary>
    /// The algorithm works on regions of the board copy, which is destroyed after the event. Each
    /// target and source region is therefore swapped for the live-board region with the same
    /// FullRegionID.
    /// </summary>
    private void getMove(AIAlgorithmer algorithmer) {
        Board origBoard = GameState.GameStateInstance.Board;
        returnedMove=algorithmer.getMove();
        for (int i=0; i<returnedMove.DoneMoves.Count; i++) {
            if (returnedMove.DoneMoves[i].ActionData!=null && returnedMove.DoneMoves[i].ActionData.TargetRegion!=null) {
                FullRegionID fullId = returnedMove.DoneMoves[i].ActionData.TargetRegion.GetFullRegionID();
                returnedMove.DoneMoves[i].ActionData.TargetRegion = origBoard.GetRegion(fullId);
            }
            if (returnedMove.DoneMoves[i].ActionData != null && returnedMove.DoneMoves[i].ActionData.SourceRegion != null) {
                FullRegionID fullId = returnedMove.DoneMoves[i].ActionData.SourceRegion.GetFullRegionID();
                returnedMove.DoneMoves[i].ActionData.SourceRegion = origBoard.GetRegion(fullId);
            }
        }       
    }

    /// <summary>
    /// The player's PlayerType picks the algorithm. Callers treat a null result as meaning there is
    /// no AI for that player.
    /// </summary>
    private AIAlgorithmer getAIAlgorithmerForPlayerAndBoard(int playerId, Board board) {
        GameState gameState = GameState.GameStateInstance;
        AIAlgorithmer aiAlgorithmer = AIAlgorithmer.GetAIOfType(
                gameState.Players[playerId].PlayerType,
                playerId,
                board
            );
        return aiAlgorithmer;
    }

    /// <summary>
    /// Clearing the field after destroying the object makes repeated calls do nothing.
    /// </summary>
    private void destoryInstanceOfBoardCopy() {
        if (boardCopy!=null) {
            DestroyObject(boardCopy.gameObject);
            boardCopy = null;
        }
    }
}
