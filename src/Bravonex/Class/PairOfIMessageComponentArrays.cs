/*
 * Holds the two parts of a split component: MessageAllocator places First on the current line and
 * lays Second out again.
 */
namespace Bravonex.Class
{
    public class PairOfIMessageComponentArrays
    {
        public PairOfIMessageComponentArrays(IMessageComponentArray first, IMessageComponentArray second)
        {
            First = first;
            Second = second;
        }

        public IMessageComponentArray First { get; set; }

        public IMessageComponentArray Second { get; set; }
    }
}
