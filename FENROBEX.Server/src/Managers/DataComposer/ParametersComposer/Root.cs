/*
 * Wraps a MeasurementParameterBase so that two wrappers are equal, and hash alike, exactly when
 * their wrapped parameters do. This lets a Root serve as a key in hashed collections.
 */
using FENROBEX.Data.Measurements;
using System;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer
{
    public class Root
    {
        MeasurementParameterBase _originalRootParameter;

        public Root(MeasurementParameterBase originalParameterRoot)
        {
            _originalRootParameter = originalParameterRoot;
        }

        public MeasurementParameterBase RootOriginalParameter {
            get { return _originalRootParameter; }
        }
        public override bool Equals(object obj)
        {
            // Any object that is not a Root, including null, compares unequal.
            Root rootObj = obj as Root;
            if(rootObj == null)
            {
                return false;
            }
            
            if(!_originalRootParameter.Equals(rootObj.RootOriginalParameter))
            {
                return false;
            }
            
            return true;
        }

        public override int GetHashCode()
        {
            return _originalRootParameter.GetHashCode();
        }
    }
}
