/*
 * A singleton that holds the block and game-over callbacks; other classes attach to these and
 * raise them.
 */
using UnityEngine.Events;

public class EventsManager : MySingleton<EventsManager>
{
    public UnityAction<Block> onBlockBuild;
    public UnityAction<Block> onBlockStop;
    public UnityAction onBlockFall;
    public UnityAction onGameOver;
}
