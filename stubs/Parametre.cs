// Stand-in for the outside library Parametre (the signed-in user): CurrentUser.Params are the settings of
// the user, read from parametre_user through a connection of its own.
using RepGestionBase;
using TemplateObjet.ParamsControl;

namespace Parametre
{
    public class Parametre
    {
        private static Utilisateur _CurrentUser;
        public static Utilisateur CurrentUser => _CurrentUser ?? (_CurrentUser = new Utilisateur());
    }

    public class Utilisateur
    {
        private IParamsValues _Params;
        public IParamsValues Params => _Params ?? (_Params = new ContexteMetier().UserParams);
    }

    /// <summary>The same user, for code that names Parametre.CurrentUser without importing the namespace.</summary>
    public static class CurrentUser
    {
        public static IParamsValues Params => Parametre.CurrentUser.Params;
    }
}
