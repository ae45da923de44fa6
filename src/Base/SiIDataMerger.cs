/*
 * Contract taking a source data Type and source objects, exposing read-only Data.
 */
using System;

namespace FenraNo.Base
{
    public interface SiIDataMerger
    {
        object Data { get; }
        void Initialize(Type sourceDataType);
        void Update(object sourceData);
    }
}
