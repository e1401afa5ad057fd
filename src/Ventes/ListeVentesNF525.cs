/*
 * Adds to the partial form class ListeVentesNF525, derived from AvForm.VForm, two private
 * data-only nested types: a _Ligne pairs a No_LigVte string with a list of _Reg entries, and each
 * _Reg carries a Type string and a decimal Rg. Warning 0219 (a local variable assigned but never
 * read) is suppressed for the rest of the file.
 */
#region Imports directives

using System;
using System.Collections.Generic;

using Objets.BDDParcGlobal;
using Objets.DatabaseComponent;
using Objets.PlugIn;
using Objets._00_Parametres.Systeme;
using Objets._20_Articles.Stock;
using Objets._21_Ventes;
using Objets._21_Ventes.Devis_BC;
using Objets._21_Ventes.Factures;
using Objets._21_Ventes.Interfaces.Erreur;
using Objets._21_Ventes.InterroDocVte;
using Objets._21_Ventes.Ligne;
using Objets._21_Ventes.BonsExpedition;
using Objets._21_Ventes.BonsLivraison;
using Objets._21_Ventes.Cession;
using Objets._21_Ventes.Entete;
using Objets._21_Ventes.Factures_PotentiellesDoublons;
using Objets._21_Ventes.Communs;
using Objets._21_Ventes.Reglement;
using Objets._31_Ciel;
using Objets._41_Criteres;
using Objets._41_Criteres.Filtre;
using Objets._41_Criteres.Selection;
using Objets.DataEtat;
using Objets.UIComponent;
using Objets._41_Criteres.Champ;
using Objets.TokenLib;
using Objets.Token;

using OfficeOpenXml;
using VTemplate.Utils;
using RepClient;

using static AvForm.VForm;
using static Objets._41_Criteres.VBoxFiltre;
using static Utils.cExcel;
using static Utils.cPublic;
using Objets.BDDCommon;
using OfficeOpenXml.Style;
using static Utils.Generic;
using Ventes.Banque;
using Ventes.Banque.Helpers;
using Utils;
using Ventes.RapportCA.Utils;
using Sociétés;
using static Objets._31_Ciel._10_TableFixeExportation.cTableFixeExportation;
using static SqlPhotosClient.User;
using System.Web;
using StringEx = System.String;
using SqlPhotosClient;
using System.Web.Configuration;
using Databases;
using Databases.DBHelper;
using Objets._50_Comptabilite.Plan_Comptable;
using Databases.DBHelper.SaaSHelper;

#endregion
#pragma warning disable 0219

namespace Ventes
{
    public partial class ListeVentesNF525 : AvForm.VForm
    {
        #region Classes privées

        /// <summary>
        /// Has public fields and no methods, so a new instance starts with an empty No_LigVte and
        /// an empty, non-null Regs list.
        /// </summary>
        private class _Ligne
        {
            /// <summary>
            /// Defaults to the empty string rather than null.
            /// </summary>
            public String No_LigVte = "";
            /// <summary>
            /// Created with each instance, so entries can be added without a null check.
            /// </summary>
            public List<_Reg> Regs = new List<_Reg>();
        }

        /// <summary>
        /// Instances are the elements held in _Ligne.Regs.
        /// </summary>
        private class _Reg
        {
            /// <summary>
            /// Defaults to the empty string rather than null.
            /// </summary>
            public String Type = "";

            /// <summary>
            /// Not initialised, so it reads as decimal zero until it is set.
            /// </summary>
            public Decimal Rg;
        }

        #endregion
    }
}
