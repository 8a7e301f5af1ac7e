/*
 * Runs the turn flow of a two-sided board game in Unity. Each side first marks one of its own
 * pieces as treasure and another as bomb; then players alternate, choosing a piece and a target
 * tile, and clashes are settled by bomb, treasure or a dice roll. Tile clicks arrive through the
 * static Tile.OnTileSelected event that StartGame subscribes, and OnTileSelected moves gameState
 * from TreasurePlacing to BombPlacing to Playing. A bomb is accepted only after CheckBombTreasure
 * uses A* searches to confirm that the other own pieces can still reach the enemy with the
 * treasure and bomb tiles blocked. Battles run as coroutines that animate the piece and the dice
 * panel, remove the loser from its player's Tiles and then call CheckEndGame, while derived
 * classes fill in the empty virtual turn methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zalletra;
using Zalletra.Systems.Ads;
using Pathfinding;
using Pathfinding.Util;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Switcher : MonoBehaviour
{
    /// <summary>
    /// Rebuilt empty by Init. The code indexes players[0] and players[1] directly: index 0 is
    /// paired with the local side in dice battles, and OnTileSelected ignores clicks during index
    /// 1's turn.
    /// </summary>
    public List<Player> players;
    public Image turnImage;
    public Animation diceAnim;
    /// <summary>
    /// Only OnTileSelected moves this forward, one step per accepted click: TreasurePlacing, then
    /// BombPlacing, then Playing.
    /// </summary>
    public GameState gameState = GameState.TreasurePlacing;
    /// <summary>
    /// Null before the first SetActivePlayer and after the game ends; OnTileSelected ignores
    /// Playing clicks while it is null.
    /// </summary>
    protected Player activePlayer;
    /// <summary>
    /// First tile picked in the Playing state, held until a second click deselects it or passes it
    /// with the target to ValidateSwitch.
    /// </summary>
    protected Tile selectedTile;
    protected int currentTurn;
    /// <summary>
    /// Incremented once per finished RepositionItem, and written into the move records by
    /// ProcessBomb and ProcessTreasure.
    /// </summary>
    protected int moves;
    /// <summary>
    /// Seconds since StartGame, summed each frame by Update.
    /// </summary>
    protected float time;

    public enum GameState
    {
        TreasurePlacing,
        BombPlacing,
        Playing
    }

    /// <summary>
    /// Empty while the game runs; a win routine sets it to "Player" or "CPU" one second after a
    /// bomb or treasure is hit, and CheckEndGame treats any non-empty value as a finished game.
    /// </summary>
    protected string endgameString = "";
    /// <summary>
    /// Set as soon as a win routine starts, so SetActivePlayer hands out no turns during the
    /// one-second delay before endgameString is filled.
    /// </summary>
    protected bool GameOver;
    protected DicePanel dicePanel;
    public bool isInit;
    /// <summary>
    /// Side that owns the local pieces. Setup clicks act only on pieces of this side, and the
    /// battle methods use it to tell the local tile from the other side's.
    /// </summary>
    public PlayerTile.PlayerSideEnum currentPlayerSide;
    public AdsSystem _adsSystem;

    public void Update()
    {
        time += Time.deltaTime;
    }

    public int CPULevel = 1;

    /// <summary>
    /// Runs once until CleanUp clears isInit; later calls return early, so players is not emptied
    /// mid-game.
    /// </summary>
    public virtual void Init()
    {
        if (isInit) return;
        players = new List<Player>();
        turnImage = Singleton<GameReferenceHolder>.Instance.turnImage;
        diceAnim = Singleton<GameReferenceHolder>.Instance.diceAnimation;
        isInit = true;
        gameState = GameState.TreasurePlacing;
    }

    /// <summary>
    /// Init runs first because dicePanel is found from the dice animation Init fetches. Resetting
    /// moves and time makes the records written at the end of a game measure only this game.
    /// </summary>
    public virtual void StartGame()
    {
        Init();
        moves = 0;
        time = 0;
        dicePanel = diceAnim.GetComponentInParent<DicePanel>();
        Tile.OnTileSelected += OnTileSelected;
        currentTurn = 1;
    }

    public virtual void StartTurns()
    {
    }

    /// <summary>
    /// Rebuilds each player's Tiles from the board, keeping the piece of every occupied tile whose
    /// side matches that player.
    /// </summary>
    public virtual void SetTileCount()
    {
        foreach (var player in players)
        {
            player.Tiles = Singleton<GameManager>.Instance.gameBoard.tiles
                .Where(x => x.Item != null && x.Item.playerSide == player.side).Select(x => x.Item).ToList();
        }
    }

    /// <summary>
    /// Writes each player's Tiles count to their counter text; it reads the lists as they are and
    /// does not rebuild them.
    /// </summary>
    public virtual void SetPlayerTileCount()
    {
        foreach (var player in players)
        {
            player.piecesLeftText.text = player.Tiles.Count.ToString();
        }
    }

    /// <summary>
    /// Tiles marked during setup: the treasure tile, plus the bomb candidate while its check runs.
    /// These are the tiles CheckBombTreasure blocks.
    /// </summary>
    private List<Tile> temporaryPlayerTiles = new List<Tile>();

    /// <summary>
    /// Runs chained asynchronous A* searches, one per piece of playerSideToCheck that is not on an
    /// excluded tile, each toward the other player's first piece, and reports once through
    /// finished. An error on any search reports false; once the index reaches the number of pieces
    /// it reports true, so an empty list reports true at once.
    /// </summary>
    public void CheckBombTreasure(PlayerTile.PlayerSideEnum playerSideToCheck, List<Tile> excludedPositions,
        Action<bool> finished)
    {
        Seeker seeker = Singleton<GameManager>.Instance.GetComponent<Seeker>();
        // traversableTags is a bitmask; 1 lets the seeker enter only nodes tagged 0, so tiles
        // tagged 1 act as walls.
        seeker.traversableTags = 1;
        // The target is the first piece in the other player's Tiles; FirstOrDefault on players
        // assumes that player exists and has at least one piece.
        Transform enemyTransform = players.Where(x => x.side != playerSideToCheck).FirstOrDefault().Tiles
            .FirstOrDefault().transform;

        // Drops every piece standing on an excluded tile. For a piece with no matching tile the
        // inner FirstOrDefault gives null, which the list does not contain, so that piece is kept.
        var playerTiles = players.Where(x => x.side == playerSideToCheck).FirstOrDefault().Tiles
            .Where(x => !excludedPositions.Contains(excludedPositions.Where(y => y.Item == x).FirstOrDefault()))
            .ToList();

        // Rescans the graph so it matches the current board before the tags below are written.
        AstarPath.active.Scan();

        // Tags each excluded tile 0, which the seeker may cross. The loop at the end tags them 1
        // before any search runs.
        foreach (var excludedPosition in excludedPositions)
        {
            Singleton<AIPathFinder>.Instance.SetNode(excludedPosition, 0);
        }

        // counter and checkPathsAction are fields so the callback can call itself for the next
        // piece after each search completes.
        counter = 0;
        checkPathsAction = (playerTilesArg, counterArg, success) =>
        {
            if (!success)
            {
                finished(false);
                return;
            }

            // Reached only after a successful search on the last piece; with three pieces,
            // searches run for indexes 0, 1 and 2, and the call with index 3 reports true.
            if (counterArg == playerTilesArg.Count && success)
            {
                finished(true);
                return;
            }

            seeker.StartPath(playerTilesArg[counterArg].transform.position, enemyTransform.position,
                delegate(Path _p)
                {
                    // The seeker calls back with the base Path type; a point-to-point ABPath is
                    // expected from StartPath here.
                    ABPath p = _p as ABPath;

                    if (p == null)
                    {
                        throw new Exception(
                            "This function only handles ABPaths, do not use special path types");
                    }


                    // Claim the new path
                    p.Claim(this);

                    // Path couldn't be calculated of some reason.
                    // More info in p.errorLog (debug string)
                    if (p.error)
                    {
                        // An error means this piece cannot reach the enemy with the treasure and
                        // bomb tiles blocked, so the whole check fails and no further searches
                        // start.
                        p.Release(this);
                        checkPathsAction(playerTilesArg, counterArg, false);
                        return;
                    }

                    // Release the previous path
                    if (path != null) path.Release(this);

                    // Replace the old path
                    path = p;
                    // Each success starts the next search from inside this callback, so the
                    // searches run one after another, not at the same time.
                    checkPathsAction(playerTilesArg, ++counterArg, true);

                    return;
                });
        };

        // Starts the chain with index 0 and success true; only the first search is issued here,
        // and its result arrives later.
        checkPathsAction(playerTiles, counter, true);

        // This runs right after the first StartPath returns. The seeker answers in a later frame,
        // so every search in the chain sees the treasure and bomb tagged 1 and routes around them.
        foreach (var excludedPosition in excludedPositions)
        {
            Singleton<AIPathFinder>.Instance.SetNode(excludedPosition, 1);
        }
    }

    /// <summary>
    /// Handles every tile click for the whole game, and what a click does depends on gameState. The
    /// Playing branch is checked with a separate if after the setup branches, not as another else.
    /// </summary>
    public void OnTileSelected(Tile tile)
    {
        if (gameState == GameState.TreasurePlacing)
        {
            // Replaced on every click in this state, so a rejected click also starts the setup
            // list afresh.
            temporaryPlayerTiles = new List<Tile>();

            // Only a local piece can become the treasure; clicks on empty tiles or on other sides'
            // pieces leave the state unchanged.
            if (tile.Item == null || tile.Item.playerSide != currentPlayerSide) return;

            tile.Item.playerTileState = PlayerTile.PlayerTileStateEnum.Treasure;
            tile.Item.Skin();
            temporaryPlayerTiles.Add(tile);
            // After one valid click the treasure is fixed; nothing in this method returns the
            // state to TreasurePlacing.
            gameState = GameState.BombPlacing;
            // The bomb tutorial appears in the first game, or in every game when the config asks
            // for it.
            if (Locals.FirstGame || Singleton<SkinsManager>.Instance.Config.ShowTutorialAlways)
            {
                Singleton<Interface>.Instance.GenericPanel.Open(
                    Singleton<SkinsManager>.Instance.Config.TutorialBombTitle,
                    Singleton<SkinsManager>.Instance.Config
                        .TutorialBombText,
                    Singleton<SkinsManager>.Instance.NonThemeSkin.TutorialBomb,
                    new List<string>()
                    {
                        "OK"
                    },
                    new List<Action>()
                    {
                        Singleton<Interface>.Instance.GenericPanel.Close
                    });
            }
        }
        else if (gameState == GameState.BombPlacing)
        {
            // The bomb must be a different local piece; the treasure tile is refused.
            if (tile.Item == null || tile.Item.playerSide != currentPlayerSide ||
                tile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure)
                return;

            // Added so CheckBombTreasure blocks the candidate together with the treasure; repeated
            // clicks on one tile do not add it twice.
            if (!temporaryPlayerTiles.Contains(tile))
                temporaryPlayerTiles.Add(tile);
            // gameState stays BombPlacing until this callback runs, so clicks made while the
            // searches are pending are still handled as bomb choices.
            CheckBombTreasure(currentPlayerSide, temporaryPlayerTiles, success =>
            {
                if (success)
                {
                    tile.Item.playerTileState = PlayerTile.PlayerTileStateEnum.Bomb;
                    tile.Item.Skin();
                    gameState = GameState.Playing;
                    if (Locals.FirstGame || Singleton<SkinsManager>.Instance.Config.ShowTutorialAlways)
                    {
                        // True when the game is offline or when this instance runs the server, so
                        // a client-only instance neither sees the panel nor clears FirstGame.
                        if (!NetworkServer.active && !NetworkClient.active ||
                            NetworkServer.active)
                        {
                            Singleton<Interface>.Instance.GenericPanel.Open(
                                Singleton<SkinsManager>.Instance.Config.TutorialEndedTitle,
                                Singleton<SkinsManager>.Instance.Config
                                    .TutorialEndedText, null,
                                new List<string>()
                                {
                                    "OK"
                                },
                                new List<Action>()
                                {
                                    Singleton<Interface>.Instance.GenericPanel.Close
                                });
                            Locals.FirstGame = false;
                        }
                    }

                    // Hands control to the derived class once both special pieces are set.
                    FinishedSettingPieces();
                }
                else
                {
                    // Removing the rejected candidate leaves only the treasure, so the next bomb
                    // choice is checked on its own.
                    temporaryPlayerTiles.Remove(tile);
                }
            });
        }

        if (gameState == GameState.Playing)
        {
            // Clicks are ignored while no turn is active and while players[1] has the turn.
            if (activePlayer == null || activePlayer == players[1]) return;
            if (selectedTile == null)
            {
                // Only the active side's Peon pieces can be picked; the bomb, the treasure
                // and obstacles cannot.
                if (tile.Item == null ||
                    tile.Item.playerSide != activePlayer.side ||
                    tile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Bomb ||
                    tile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure ||
                    tile.Item.playerSide == PlayerTile.PlayerSideEnum.Obstacle)
                {
                    return;
                }

                selectedTile = tile;
                selectedTile.Selected = true;
            }
            else if (tile.Item != null && tile.Item.playerSide ==
                     PlayerTile.PlayerSideEnum.Obstacle)
            {
                // Clicking an obstacle while a piece is selected cancels the selection.
                selectedTile.Selected = false;
                selectedTile = null;
                return;
            }
            else
            {
                // A different tile goes to ValidateSwitch together with the selected one and
                // selectedTile is not cleared here; clicking the selected tile again deselects it.
                if (selectedTile != tile)
                {
                    ValidateSwitch(selectedTile, tile);
                }
                else
                {
                    selectedTile.Selected = false;
                    selectedTile = null;
                }
            }
        }
    }

    public virtual void ForceRandomPieces()
    {
    }


    public virtual void FinishedSettingPieces()
    {
    }

    public virtual void ResetTimer()
    {
    }

    public virtual void ValidateSwitch(Tile SelectedTile, Tile tile)
    {
    }

    public virtual void UpdatePlayerPieces()
    {
    }


    public virtual void ProcessSwitch(Tile selectedTile, Tile endingTile)
    {
    }

    /// <summary>
    /// Passes the turn to the first player who is not the current one, so two players alternate,
    /// and from null it picks players[0]. A player with no Peon pieces is skipped by calling again;
    /// a player with no pieces at all keeps the turn but gets no turn image, path setup or
    /// CurrentPlayer call.
    /// </summary>
    public virtual void SetActivePlayer()
    {
        if (GameOver) return;
        // Once a result exists the turn stays where it is instead of switching.
        if (endgameString == "")
        {
            activePlayer = players.Where(x => x != activePlayer).FirstOrDefault();
        }

        if (activePlayer == null) return;
        if (activePlayer.Tiles.Count == 0) return;

        if (activePlayer.Tiles.Where(x => x.playerTileState == PlayerTile.PlayerTileStateEnum.Peon).Count() == 0)
        {
            SetActivePlayer();
            return;
        }

        // Index 0 shows the active turn sprite, and the other player the inactive one.
        turnImage.sprite = players.IndexOf(activePlayer) == 0
            ? Singleton<SkinsManager>.Instance.NonThemeSkin.TurnActive
            : Singleton<SkinsManager>.Instance.NonThemeSkin.TurnInactive;

        AIPathFinder.Instance.InitPath();
        SetCurrentPlayer();
    }

    protected void SetCurrentPlayer()
    {
        if (activePlayer != null)
        {
            activePlayer.CurrentPlayer();
        }
    }

    /// <summary>
    /// Each check is a separate if, so a bomb or treasure on either tile goes to its own method,
    /// and only two Peon pieces go to the dice.
    /// </summary>
    protected void InitiateBattle(Tile selectedTile, Tile otherTile, Action OnBattleComplete)
    {
        if (selectedTile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Bomb ||
            otherTile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Bomb)
        {
            ProcessBomb(selectedTile, otherTile, OnBattleComplete);
        }

        if (selectedTile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure ||
            otherTile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure)
        {
            ProcessTreasure(selectedTile, otherTile, OnBattleComplete);
        }

        if (selectedTile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Peon &&
            otherTile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Peon)
        {
            ProcessDiceRoll(selectedTile, otherTile, OnBattleComplete);
        }
    }

    /// <summary>
    /// Rerolls both dice as a pair until they differ, so ProcessDiceRoll never sees a tie.
    /// </summary>
    public virtual void ThrowDice()
    {
        players[0].Dice.Roll();
        players[1].Dice.Roll();

        while (players[0].Dice.Number == players[1].Dice.Number)
        {
            players[0].Dice.Roll();
            players[1].Dice.Roll();
        }
    }

    /// <summary>
    /// Settles a Peon clash with the dice from ThrowDice: players[0]'s die stands for the local
    /// tile and players[1]'s for the other, and the higher one wins.
    /// </summary>
    private void ProcessDiceRoll(Tile selectedTile, Tile otherTile, Action OnBattleComplete)
    {
        Singleton<AudioPlayer>.Instance.Play("Dice");

        //Figure out who is who
        var playerTile = selectedTile.Item.playerSide == currentPlayerSide ? selectedTile : otherTile;
        var cpuTile = selectedTile == playerTile ? otherTile : selectedTile;
        // Both cases give otherTile, the clicked target. When the selected tile is the local one
        // the result is cpuTile, which is otherTile; otherwise it is playerTile, which is then
        // otherTile.
        var losingTile = selectedTile == playerTile ? cpuTile : playerTile;

        if (players[0].Dice.Number > players[1].Dice.Number)
        {
            // The local side attacked and won: the defender is destroyed at once and the attacker
            // takes its tile, and WaitForAnim later empties the attacker's starting tile.
            if (losingTile == cpuTile)
            {
                players[1].Tiles.Remove(cpuTile.Item);
                Destroy(cpuTile.Item.gameObject);
                cpuTile.Item = playerTile.Item;
                cpuTile.Item.transform.SetParent(cpuTile.transform);
                cpuTile.Item.transform.localEulerAngles = new Vector3(-10, 0, 0);
                StartCoroutine(RepositionItem(cpuTile.Item,
                    () => { StartCoroutine(WaitForAnim(playerTile, OnBattleComplete, "Win")); }));
            }
            else
            {
                // The other side attacked and lost: its piece is moved into the defended tile for
                // the animation but stays the Item of its own tile, which WaitForAnimAndDestroy
                // then destroys and empties.
                cpuTile.Item.transform.SetParent(playerTile.transform);
                StartCoroutine(RepositionItem(cpuTile.Item,
                    () => { StartCoroutine(WaitForAnimAndDestroy(cpuTile, players[1], OnBattleComplete, "Win")); }));
            }
        }
        else
        {
            // The other side attacked and won; this mirrors the local win above, with the local
            // defender destroyed.
            if (losingTile == playerTile)
            {
                players[0].Tiles.Remove(playerTile.Item);
                Destroy(playerTile.Item.gameObject);
                playerTile.Item = cpuTile.Item;
                playerTile.Item.transform.SetParent(playerTile.transform);
                playerTile.Item.transform.localEulerAngles = new Vector3(-10, 0, 0);
                StartCoroutine(RepositionItem(playerTile.Item,
                    () => { StartCoroutine(WaitForAnim(cpuTile, OnBattleComplete, "Lose")); }));

                // The winner's old tile is emptied at once here, and WaitForAnim empties it again
                // later.
                cpuTile.Item = null;
            }
            else
            {
                // The local side attacked and lost; this mirrors the reparent-then-destroy case
                // above.
                playerTile.Item.transform.SetParent(cpuTile.transform);
                StartCoroutine(RepositionItem(playerTile.Item,
                    () => { StartCoroutine(WaitForAnimAndDestroy(playerTile, players[0], OnBattleComplete, "Lose")); }));
            }
        }
    }

    /// <summary>
    /// Plays the dice panel's open and close clips, waiting each clip's length multiplied by its
    /// speed, with the outcome sound between them. Then it empties the tile, fires the callback,
    /// refreshes the counters and checks for the end of the game.
    /// </summary>
    private IEnumerator WaitForAnim(Tile tile, Action OnBattleComplete, string sound)
    {
        dicePanel.Skin();
        diceAnim.Play("DiceOpen");
        yield return new WaitForSeconds(diceAnim["DiceOpen"].length *
                                        diceAnim["DiceOpen"].speed);
        Singleton<AudioPlayer>.Instance.Play(sound);
        diceAnim.Play("DiceClose");
        yield return new WaitForSeconds(
            diceAnim["DiceClose"].length * diceAnim["DiceClose"].speed);

        tile.Item = null;
        OnBattleComplete.Fire();
        SetPlayerTileCount();
        CheckEndGame();
    }

    public virtual void RegisterActivePlayer(bool serverTurn)
    {
    }

    public virtual void CleanUp()
    {
        isInit = false;
    }

    /// <summary>
    /// Same sequence as WaitForAnim, but it first removes the tile's piece from p's Tiles and
    /// destroys it.
    /// </summary>
    private IEnumerator WaitForAnimAndDestroy(Tile tile, Player p, Action OnBattleComplete, string sound)
    {
        dicePanel.Skin();
        diceAnim.Play("DiceOpen");
        yield return new WaitForSeconds(diceAnim["DiceOpen"].length *
                                        diceAnim["DiceOpen"].speed);
        Singleton<AudioPlayer>.Instance.Play(sound);
        diceAnim.Play("DiceClose");
        yield return new WaitForSeconds(
            diceAnim["DiceClose"].length * diceAnim["DiceClose"].speed);

        p.Tiles.Remove(tile.Item);
        Destroy(tile.Item.gameObject);
        tile.Item = null;
        OnBattleComplete.Fire();
        SetPlayerTileCount();
        CheckEndGame();
    }


    /// <summary>
    /// Slides a piece into its new tile. Each frame it moves the RectTransform size toward 0.435 by
    /// 0.435 and the anchored position toward (0, 0.2), each by PlayerMoveSpeed, until both are
    /// within 0.01; the step is per frame and not scaled by frame time.
    /// </summary>
    protected IEnumerator RepositionItem(PlayerTile item, Action onComplete)
    {
        Singleton<AudioPlayer>.Instance.Play("MoveCharacter");

        Vector2 target = new Vector2(0.435f, 0.435f);
        Vector2 targetPosition = new Vector2(0, 0.2f);

        // Local y is measured from the new parent tile. Above 1 means the piece arrives from above
        // and gets the front sprite, below -1 it gets the back sprite, and in between the sprite
        // is unchanged.
        bool movingDown = item.transform.localPosition.y > 1f;
        bool movingUp = item.transform.localPosition.y < -1f;

        if (movingDown)
        {
            item.GetComponent<Image>().sprite = item.playerSide == currentPlayerSide
                ? Singleton<SkinsManager>.Instance.ActiveThemeSkin.PlayerCharacterFront
                : Singleton<SkinsManager>.Instance.ActiveThemeSkin.CPUCharacterFront;
        }
        else if (movingUp)
        {
            item.GetComponent<Image>().sprite = item.playerSide == currentPlayerSide
                ? Singleton<SkinsManager>.Instance.ActiveThemeSkin.PlayerCharacterBack
                : Singleton<SkinsManager>.Instance.ActiveThemeSkin.CPUCharacterBack;
        }

        while (Vector2.Distance(target, item.transform.GetComponent<RectTransform>().sizeDelta) > 0.01f ||
               Vector2.Distance(targetPosition, item.transform.GetComponent<RectTransform>().anchoredPosition) >
               0.01f)
        {
            // Squashed to 0.9 height while moving, and restored to full scale after the loop.
            item.transform.localScale = new Vector3(1, 0.9f, 1);
            item.transform.GetComponent<RectTransform>().sizeDelta = Vector2.MoveTowards(
                item.transform.GetComponent<RectTransform>().sizeDelta, target,
                Singleton<SkinsManager>.Instance.Config.PlayerMoveSpeed);
            item.transform.GetComponent<RectTransform>().anchoredPosition =
                Vector2.MoveTowards(item.transform.GetComponent<RectTransform>().anchoredPosition, targetPosition,
                    Singleton<SkinsManager>.Instance.Config.PlayerMoveSpeed);
            yield return null;
        }

        item.transform.localScale = Vector3.one;
        onComplete.Fire();
        // One move is counted per finished slide, including a losing attacker's slide before it is
        // destroyed.
        moves++;
    }

    /// <summary>
    /// If the local piece is the bomb, the other side hit it and the local side wins; otherwise the
    /// local attacker hit the other side's bomb and loses. Each record keeps the smaller or larger
    /// value, time converted with ToInt, and the matching bomb counter is incremented.
    /// </summary>
    public virtual void ProcessBomb(Tile tile1, Tile tile2, Action OnBombProcessed)
    {
        Tile playerTile = tile1.Item.playerSide == currentPlayerSide ? tile1 : tile2;
        Tile cpuTile = tile1 == playerTile ? tile2 : tile1;
        if (playerTile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Bomb)
        {
            if (Locals.FastestWinTime > time)
            {
                Locals.FastestWinTime = time.ToInt();
            }

            if (Locals.FastestWinMoves > moves)
            {
                Locals.FastestWinMoves = moves;
            }

            if (Locals.SlowestWinTime < time)
            {
                Locals.SlowestWinTime = time.ToInt();
            }

            if (Locals.SlowestWinMoves < moves)
            {
                Locals.SlowestWinMoves = moves;
            }


            Locals.WinsByBomb += 1;
            // Highlights the local bomb; the routine sets the result one second later.
            StartCoroutine(PlayerWonRoutine(playerTile.Item));
        }
        else
        {
            if (Locals.FastestLoseTime > time)
            {
                Locals.FastestLoseTime = time.ToInt();
            }

            if (Locals.FastestLoseMoves > moves)
            {
                Locals.FastestLoseMoves = moves;
            }

            if (Locals.SlowestLoseTime < time)
            {
                Locals.SlowestLoseTime = time.ToInt();
            }

            if (Locals.SlowestLoseMoves < moves)
            {
                Locals.SlowestLoseMoves = moves;
            }

            Locals.LosesByBomb += 1;
            StartCoroutine(CPUWonRoutine(cpuTile.Item));
        }

        // endgameString is usually still empty here, because the win routines set it after their
        // delay.
        if (endgameString != "") activePlayer = null;
        Singleton<AudioPlayer>.Instance.Play("Bomb");
        OnBombProcessed.Fire();
    }

    /// <summary>
    /// Mirrors ProcessBomb with the outcome reversed: the side whose treasure is found loses, and
    /// the found treasure is highlighted.
    /// </summary>
    public virtual void ProcessTreasure(Tile tile1, Tile tile2, Action OnTreasureProcessed)
    {
        Tile playerTile = tile1.Item.playerSide == currentPlayerSide ? tile1 : tile2;
        Tile cpuTile = tile1 == playerTile ? tile2 : tile1;
        if (playerTile.Item.playerTileState == PlayerTile.PlayerTileStateEnum.Treasure)
        {
            if (Locals.FastestLoseTime > time)
            {
                Locals.FastestLoseTime = time.ToInt();
            }

            if (Locals.FastestLoseMoves > moves)
            {
                Locals.FastestLoseMoves = moves;
            }

            if (Locals.SlowestLoseTime < time)
            {
                Locals.SlowestLoseTime = time.ToInt();
            }

            if (Locals.SlowestLoseMoves < moves)
            {
                Locals.SlowestLoseMoves = moves;
            }

            Locals.LosesByTreasure += 1;
            StartCoroutine(CPUWonRoutine(playerTile.Item));
        }
        else
        {
            if (Locals.FastestWinTime > time)
            {
                Locals.FastestWinTime = time.ToInt();
            }

            if (Locals.FastestWinMoves > moves)
            {
                Locals.FastestWinMoves = moves;
            }

            if (Locals.SlowestWinTime < time)
            {
                Locals.SlowestWinTime = time.ToInt();
            }

            if (Locals.SlowestWinMoves < moves)
            {
                Locals.SlowestWinMoves = moves;
            }

            Locals.WinsByTreasure += 1;
            StartCoroutine(PlayerWonRoutine(cpuTile.Item));
        }

        if (endgameString != "") activePlayer = null;
        Singleton<AudioPlayer>.Instance.Play("Treasure");
        OnTreasureProcessed.Fire();
    }

    /// <summary>
    /// Any result ends the turn flow, opens the win or lose panel (true when the local side won)
    /// and asks the ads system for an ad.
    /// </summary>
    private void CheckEndGame()
    {
        if (endgameString != "")
        {
            activePlayer = null;
            Singleton<Interface>.Instance.OpenWinLose(endgameString == "Player");
            _adsSystem.TryShowAd();
        }
    }

    /// <summary>
    /// Odin shows this as an inspector button. It opens the lose panel without changing the
    /// records.
    /// </summary>
    [Button]
    private void Debug_ForceLose()
    {
        activePlayer = null;
        Singleton<Interface>.Instance.OpenWinLose(false);
        _adsSystem.TryShowAd();
    }

    /// <summary>
    /// GameOver is set before the delay so no turn starts while the piece shows its highlight;
    /// CPUWonRoutine does the same with the "CPU" result.
    /// </summary>
    private IEnumerator PlayerWonRoutine(PlayerTile tile)
    {
        GameOver = true;
        tile.Skin(true);
        yield return new WaitForSeconds(1f);
        endgameString = "Player";
        CheckEndGame();
    }

    private IEnumerator CPUWonRoutine(PlayerTile tile)
    {
        GameOver = true;
        tile.Skin(true);
        yield return new WaitForSeconds(1f);
        endgameString = "CPU";
        CheckEndGame();
    }

    /// <summary>
    /// One step of the search chain: the piece list, the index of the next piece and whether the
    /// last search succeeded.
    /// </summary>
    private Action<List<PlayerTile>, int, bool> checkPathsAction;
    /// <summary>
    /// The most recently claimed search result, released when the next one replaces it.
    /// </summary>
    protected ABPath path;
    private int counter;
}
