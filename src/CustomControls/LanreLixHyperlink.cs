using System.Windows.Documents;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Hyperlink that carries the target of its link markup. It does not navigate itself: the
    /// owner handles Click and reads <see cref="Target"/>.
    /// </summary>
    public class LanreLixHyperlink : Hyperlink
    {
        #region Constructors

        public LanreLixHyperlink(Inline childInline)
            : base(childInline)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The ref of the link markup ("&lt;link ref=[Target]&gt;[Text]&lt;/link&gt;").
        /// </summary>
        public string Target { get; set; }

        #endregion
    }
}
