/*
 * Non-generic items enumerable; SiIChildObject.Parent refers to implementers of this contract.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;

namespace FenraNo.Base
{
    public interface SiIItemsObject
    {
        System.Collections.IEnumerable Items { get;}
    }
}
