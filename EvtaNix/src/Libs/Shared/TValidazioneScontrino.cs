/*
 * Three-state status enum; NonVerificato is zero, so it is the default.
 */
using EvtaNix.bl.contracts;

namespace EvtaNix.Libs.Shared
{
    public enum TValidazioneScontrino
    {
        NonVerificato,
        Verificato,
        Errore
    }
}
