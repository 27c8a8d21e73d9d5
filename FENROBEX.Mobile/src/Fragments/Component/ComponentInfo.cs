/*
 * Shows the identifier, unit type and IP address of the application's current component in a card.
 * OnCreateView inflates the card layout and hands it straight to SetUPInfo, which reads
 * FENROBEXApplication.Instance.CurComp once and copies three of its values into text views. The
 * values are read only while the view is being built, so a later change to CurComp appears only
 * after the view is created again.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using AUri = Android.Net.Uri;

using AndroidX.Fragment.App;
using FENROBEX.Mobile.Fragments;
using FENROBEX.Mobile.Activities;
using Android.Gms.Maps;
using Android.Util;
using Android.Content.Res;
using Google.Android.Material.AppBar;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using FENROBEX.Mobile.Core;
using Path = Android.Graphics.Path;
using FENROBEX.Data.Common;
using System.Drawing;
using FENROBEX.Mobile.Data;
using FENROBEX.Security;

namespace FENROBEX.Mobile.Fragments.Component
{
    //---------------------------------------------------
    public class ComponentInfo : PageFragment
    {
        /// <summary>
        /// Reference to the application's current component, taken again each time SetUPInfo runs.
        /// </summary>
        private SolsaVel _cmp;
       
        //---------------------------------------------------
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        //---------------------------------------------------
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.card_component, container, false);
            SetUPInfo(view);
            return view;

        }
        //---------------------------------------------------
        private void SetUPInfo(View view)
        {

            TextView tvId = view.FindViewById<TextView>(Resource.Id.card_component_tvId);
            TextView tvUnit = view.FindViewById<TextView>(Resource.Id.card_component_tvUnit);
            TextView tvIP = view.FindViewById<TextView>(Resource.Id.card_component_tvIP);

            // CurComp must already be set before this view is built, because its members are read
            // on the next lines without a null check.
            _cmp = FENROBEXApplication.Instance.CurComp;

            tvId.Text = _cmp.ID.ToString();
            tvUnit.Text = _cmp.UnitType;
            tvIP.Text = _cmp.IP;
           
        }
        //---------------------------------------------------
    } // class ComponentInfo

} 
