/*
 * Declares an empty public class with no members.
 */
namespace CytaVia
{
    public class DataConfig
    {
    }
}
