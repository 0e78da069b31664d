/*
 * Enum naming the app's screens or flow states. Members take implicit values from zero in
 * declaration order, with Home as 0, so inserting one shifts the numbers of every member after it.
 */
namespace EvtaNix.Libs.Shared
{
    public enum ApplicationStates
    {
        Home,
        Login,
        Gaming,
        Esito,
        Privacy,
        Register,
        EditProfile,
        Scontrino,
        Giocate,
        Codici,
        Settings,
        ExtraReg,
        DataScontrino,
        RecuperaPassword,
        ListaScontrini,
        DettagliScontrino,
        FineGiocate,
        FineGiocateVincita,
        Riepilogo,
        ConfermaEmail,
        Regolamento,
        NoService,
        Contatti,
        Aggiornamento,
        Premi,
        ConfermaPunti,
        ScaricaPunti
    }
}
