/*
 * Routing effect that carries an autofill content type and resolves to the platform effect with
 * the ID DocScanner.AutofillEffect.
 */
using System;

using Xamarin.Forms;

namespace DocScanner.Utils
{
    public class AutofillEffect : RoutingEffect
    {
        public AutofillContentType Type { get; set; }

        public AutofillEffect() : base($"{nameof(DocScanner)}.{nameof(AutofillEffect)}")
        {
        }
    }
}
