/*
 * Raises the block-fall event whenever an object with a Block component hits this ground.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{
    void OnCollisionEnter(Collision coll)
    {
        if (coll.collider.GetComponent<Block>())
        {
            MySingleton<EventsManager>.Instance.onBlockFall.SafeInvoke();
        }
    }
}
