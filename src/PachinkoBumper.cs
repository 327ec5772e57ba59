/*
 * Plays a bounce sound whenever anything collides with this bumper.
 */
using UnityEngine;

public class PachinkoBumper : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision)
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("event_bounce");
    }

}
