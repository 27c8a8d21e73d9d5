/*
 * Routes client-script registration either to the AJAX ScriptManager's static methods, called
 * through reflection, or to Page.ClientScript when that type cannot be loaded. The choice is made
 * once, on the first call to any public method, and is cached in a static field for the life of
 * the app domain. Every public entry point calls EnsureRegistrar before it delegates, so callers
 * need no setup. Both registrars share one abstract contract that takes the control first, so the
 * ScriptManager path can pass it through and the Page path can reach its page.
 */
namespace DravoTec.WebForms
{
	using System;
	using System.Security;
	using System.Security.Permissions;
	using System.Web.UI;
	using System.Drawing.Text;
	using DravoTec.WebForms.Internal;
	using System.Drawing.Design;
	using System.Drawing.Printing;

	static class ClientScriptBridge
	{
		static readonly object syncRoot = new object();
		/// <summary>
		/// Shared by all pages and threads; written only inside the lock in EnsureRegistrar.
		/// </summary>
		private static ScriptRegistrarBase registrar;
		public static void RegisterHiddenField(Control c, string s, string q)
		{
			EnsureRegistrar();
			registrar.RegisterHiddenField(c, s, q);
		}
		public static void RegisterClientScriptBlock(Control c, Type t, string s, string sc, bool ad)
		{
			EnsureRegistrar();
			registrar.RegisterClientScriptBlock(c, t, s, sc, ad);
		}
		public static void RegisterClientScriptResource(Control c, Type t, string r)
		{
			EnsureRegistrar();
			registrar.RegisterClientScriptResource(c, t, r);
		}
		public static void RegisterStartupScript(Control c, Type t, string s, string script, bool ad)
		{
			EnsureRegistrar();
			registrar.RegisterStartupScript(c, t, s, script, ad);
		}
		public static void RegisterArrayDeclaration(Control c, string arrayName, string arrayValue)
		{
			EnsureRegistrar();
			registrar.RegisterArrayDeclaration(c, arrayName, arrayValue);
		}
		public static bool HasScriptManager(Page c)
		{
			EnsureRegistrar();
			return registrar.HasScriptManager(c);
		}
		private static void EnsureRegistrar()
		{
			// A first check outside the lock keeps later calls from taking the lock once the
			// registrar exists.
			if (registrar != null)
				return;
			lock (syncRoot)
			{
				// A second check inside the lock stops two threads that both saw null from
				// building two registrars.
				if (registrar != null)
					return;
				// With throwOnError set to false, an unresolvable assembly gives null instead of
				// an exception and selects the Page.ClientScript path.
				Type t = Type.GetType("Microsoft.Web.UI.ScriptManager, Microsoft.Web.Extensions, Version=1.0.61025.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false);
				if (t == null)
				{
					 registrar = new ClientScriptRegistrar();
				}
				else
				{
					 registrar = new ScriptManagerRegistrar(t);
				}
			}
		}
		private abstract class ScriptRegistrarBase
		{
			public abstract void RegisterHiddenField(Control c, string n, string value);
			public abstract void RegisterClientScriptBlock(Control c, Type t, string k, string v, bool ad);
			public abstract void RegisterClientScriptResource(Control c, Type t, string r);
			public abstract void RegisterStartupScript(Control c, Type t, string k, string v, bool ad);
			public abstract void RegisterArrayDeclaration(Control c, string name, string value);
			public abstract bool HasScriptManager(Page c);
		}
		private class ClientScriptRegistrar : ScriptRegistrarBase
		{
			public ClientScriptRegistrar()
			{
			}


			/// <summary>
			/// Only the control's Page is used, so the control must already be attached to a page.
			/// </summary>
			public override void RegisterHiddenField(Control c, string param1, string param2)
			{
				c.Page.ClientScript.RegisterHiddenField(param1, param2);
			}


			public override void RegisterClientScriptBlock(Control c, Type param1, string param2, string param3, bool param4)
			{
				c.Page.ClientScript.RegisterClientScriptBlock(param1, param2, param3, param4);
			}


			public override void RegisterClientScriptResource(Control c, Type param1, string param2)
			{
				c.Page.ClientScript.RegisterClientScriptResource(param1, param2);
			}


			public override void RegisterStartupScript(Control c, Type param1, string param2, string param3, bool param4)
			{
				c.Page.ClientScript.RegisterStartupScript(param1, param2, param3, param4);
			}


			public override void RegisterArrayDeclaration(Control c, string param1, string param2)
			{
				c.Page.ClientScript.RegisterArrayDeclaration(param1, param2);
			}


			public override bool HasScriptManager(Page c)
			{
				// On this path no ScriptManager type could be loaded, so no page can have one.
				return false;
			}
		}
		private class ScriptManagerRegistrar : ScriptRegistrarBase
		{
			private System.Reflection.MethodInfo registerHiddenField;
			private System.Reflection.MethodInfo registerClientScriptBlock;
			private System.Reflection.MethodInfo registerClientScriptResource;
			private System.Reflection.MethodInfo registerStartupScript;
			private System.Reflection.MethodInfo registerArrayDeclaration;
			private System.Reflection.MethodInfo getCurrent;
			/// <summary>
			/// The lookups are by name alone, so each name must resolve to a single public method
			/// on the given type.
			/// </summary>
			public ScriptManagerRegistrar(Type t)
			{
				registerHiddenField = t.GetMethod("RegisterHiddenField");
				registerClientScriptBlock = t.GetMethod("RegisterClientScriptBlock");
				registerClientScriptResource = t.GetMethod("RegisterClientScriptResource");
				registerStartupScript = t.GetMethod("RegisterStartupScript");
				registerArrayDeclaration = t.GetMethod("RegisterArrayDeclaration");
				getCurrent = t.GetMethod("GetCurrent");
			}
			public override void RegisterHiddenField(Control c, string param1, string param2)
			{
				// The target is null because the ScriptManager methods are static; the argument
				// order must match their signatures, with the control first.
				registerHiddenField.Invoke(null, new object[]{c, param1, param2});
			}


			public override void RegisterClientScriptBlock(Control c, Type param1, string param2, string param3, bool param4)
			{
				registerClientScriptBlock.Invoke(null, new object[]{c, param1, param2, param3, param4});
			}


			public override void RegisterClientScriptResource(Control c, Type param1, string param2)
			{
				registerClientScriptResource.Invoke(null, new object[]{c, param1, param2});
			}


			public override void RegisterStartupScript(Control c, Type param1, string param2, string param3, bool param4)
			{
				registerStartupScript.Invoke(null, new object[]{c, param1, param2, param3, param4});
			}


			public override void RegisterArrayDeclaration(Control c, string param1, string param2)
			{
				registerArrayDeclaration.Invoke(null, new object[]{c, param1, param2});
			}


			public override bool HasScriptManager(Page c)
			{
				// GetCurrent returns the page's ScriptManager instance or null, so a non-null
				// result means one is on the page.
				return getCurrent.Invoke(null, new object[]{c}) != null;
			}
		}
	}
}
