/*
 * Balance object holding a list of phrases. Each phrase carries a probability weight that defaults
 * to 1 and is exposed through IProbability.
 */
using System.Collections.Generic;

namespace Balance
{
    public class DialogPhraseList : BalanceObject<DialogPhraseList>
    {
        public class Phrase : IProbability
        {
            public string phrase;
            public float probability = 1;
            public float Probability { get { return probability; } set { probability = value; } }
        }

        public List<Phrase> phrases = new List<Phrase>();
    }
}
