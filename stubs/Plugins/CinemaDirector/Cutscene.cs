// Stands in for Cinema Director's Cutscene (Cinema Suite): a cutscene of a set length with no tracks.
using UnityEngine;

namespace CinemaDirector
{
    public class Cutscene : MonoBehaviour
    {
        public float Duration;

        // There are no tracks to play; the game times the intro by Duration itself.
        public void Play()
        {
        }
    }
}
