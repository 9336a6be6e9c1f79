using Weltador.Holdem.GameStates.Modifiers;

namespace Weltador.Holdem.GameStates
{
    public interface IGameStateVisitor
    {
        void VisitInitialGameState(InitialGameState initialGameState);
        void VisitAllInState(AllInState allInState);
    }
}
