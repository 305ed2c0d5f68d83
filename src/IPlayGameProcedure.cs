/*
 * Two parameterless void methods: one restarts, the other restores saved progress.
 */
using UnityEngine;

public interface IPlayGameProcedure 
{
    void RestartGameProcedure();
    void RestoreGameProgress();
}
