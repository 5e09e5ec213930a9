namespace MainComponents.Bot
{
    /// <summary>
    /// Structure used for individual decisions plain object that holds the gene genome and the fitness of the genome. 
    /// A population is an array of individuals.   
    /// </summary>
    internal class IndividualNN : Individual
    {
        /// <summary>
        /// Adds nothing to Individual; the base constructor builds a 0-sized network.
        /// </summary>
        public IndividualNN() { }
    }
}
