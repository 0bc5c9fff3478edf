/*
 * Names the installation type, and each member carries a Display name; members take the implicit
 * values 0 to 3, so Typical is 0, the default value.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DesktopApp.Install.CA.Common.Enums
{
    [Flags]
    public enum TypeOfInstallationEnum
    {
        [Display(Name = "Typická instalace")]
        Typical,
        [Display(Name = "Pokročilá instalace Klient")]
        Client,
        [Display(Name = "Pokročilá instalace Server")]
        Server,
        [Display(Name = "Pokročilá instalace Klient i Server")]
        Hybrid
    }
}
