/*
 * Maps order fulfilment kinds to fixed integer codes, with zero meaning none.
 */
namespace RalvoRa.Controllers
{
    internal enum OrderType : int
    {
        none = 0,
        delivery = 1,
        dinein = 2,
        pickup = 3,
        aggregator = 4,
    }
}
