using System.Collections.Generic;

namespace ValsaNo.Models
{
    /// <summary>
    /// One question of the customer support FAQ, with the section it is listed under
    /// </summary>
    public class FAQItem
    {
        public string category { get; set; }
        public string question { get; set; }
        public string answer { get; set; }
    }

    /// <summary>
    /// The FAQ as the app package file holds it: section name -> (question -> answer)
    /// </summary>
    public class RawFAQ : Dictionary<string, Dictionary<string, string>>
    {
    }

    /// <summary>
    /// The FAQ as one list of questions, in the file's order, for the grouped list
    /// </summary>
    public class FlattenedFAQ : List<FAQItem>
    {
        public FlattenedFAQ(RawFAQ raw)
        {
            foreach (var section in raw ?? new RawFAQ())
            {
                foreach (var qa in section.Value ?? new Dictionary<string, string>())
                {
                    Add(new FAQItem { category = section.Key, question = qa.Key, answer = qa.Value });
                }
            }
        }
    }
}
