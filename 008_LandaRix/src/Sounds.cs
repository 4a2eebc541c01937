/*
 * Wraps a list of sound strings. The list constructor and ToList share the caller's list instance
 * instead of copying it.
 */
using System.Collections.Generic;

namespace LandaRix
{
    public class Sounds
    {
        private List<string> sounds;

        public Sounds()
        {
            sounds = new List<string>();
        }

        public Sounds(List<string> inSounds)
        {
            sounds = inSounds;
        }

        public List<string> ToList()
        {
            return sounds;
        }
    }
}
