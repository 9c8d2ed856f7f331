namespace PeldaNia.Client.Models.Pages
{
    // What every registration page saves into the stored registration besides its own fields.
    public class RegistrationBasePageModel
    {
        public string UserEmail { get; set; }
    }
}
