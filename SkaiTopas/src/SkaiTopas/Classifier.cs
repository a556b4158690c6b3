/*
 * Holds a name paired with its explanation text; the constructor sets both and they stay writable
 * afterwards.
 */
namespace SkaiTopas
{
    public class Classifier
    {
        public Classifier(string name, string nameexplanation)
        {
            ClassifierName = name;
            ClassifierNameExplanation = nameexplanation;
        }

        public string ClassifierName { get; set; }
        public string ClassifierNameExplanation { get; set; }
    }
}
