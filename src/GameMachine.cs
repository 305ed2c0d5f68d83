/*
 * Sets up the game state machine, registering GamingState after base initialization; both state
 * classes only forward to VGameState.
 */
using UnityEngine;
using Dalmevia;

public class GameState : Dalmevia.VGameState
{
    public GameState(GameMachine machine) : base(machine)
    {
    }
}

public class GameMachine : Dalmevia.VGameMachine
{
    public override void Initialize()
    {
        base.Initialize();

        RegistState(new GamingState(this));
    }
}

public class GamingState : Dalmevia.VGameState
{
    public GamingState(GameMachine machine) : base(machine)
    {
    }
}
