/*
 * Declares an internal class with no members.
 */
using System.Data.SqlClient;

namespace CytaVia.FxData
{
    class StrongTypeDatatable
    {
    }
}
