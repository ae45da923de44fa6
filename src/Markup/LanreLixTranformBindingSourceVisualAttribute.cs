/*
 * An attribute that stores one SiETranformBindingSourceVisual value on a class, struct or
 * interface. At most one may be applied per type, and derived types inherit it. The value is set
 * in the constructor and cannot be changed from outside afterwards.
 */
using System;

namespace FenraNo.Markup
{
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
   public sealed class LanreLixTranformBindingSourceVisualAttribute : Attribute
   {
      public SiETranformBindingSourceVisual TranformBindingSourceVisual { get; private set; }

      public LanreLixTranformBindingSourceVisualAttribute(SiETranformBindingSourceVisual value)
      {
         TranformBindingSourceVisual = value;
      }
   }
}
