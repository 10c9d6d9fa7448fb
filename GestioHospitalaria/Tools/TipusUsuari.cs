namespace GestioHospitalaria.Tools
{
    /// <summary>
    /// Employee types, numbered as ID_TipusEmpleat is in AccountController.Login.
    /// </summary>
    public enum TipusUsuari
    {
        Administrador = 1,
        Metge = 2,
        EnfermerSala = 3,
        EnfermerUrgencies = 4
    }
}
