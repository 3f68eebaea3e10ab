/*
 * Supplies the base SQL text that Query.CommandText extends with WHERE conditions.
 */
using CytaVia;
using CytaVia.Interface;

namespace CytaVia.Data.Command
{
    public interface IDBContractEntity
    {
        string SqlContract { get; }
    }
}
