/*
 * Audio component bound to the GameAudioType enum, with no behavior of its own.
 */
using UnityEngine;
using thelab.mvc;

public class MTAudio : AudioComponent<GameAudioType>
{

}
