/*
 * Pairs a SECTR_Chunk with its LoadState for listeners.
 */
using UnityEngine;

public class SECTREvent : GameEvent
{
    public SECTR_Chunk.LoadState state;
    public SECTR_Chunk chunk;
}
