/*
 * Contract for objects identified by a read-only URI string.
 */
namespace Lanteno.Core
{
    using System;

    public interface IReferenceable
    {
        string Uri { get; }
    }

}
