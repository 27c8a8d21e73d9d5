/*
 * Wraps a delegate as an Android IParcelableCreator, so Parcel data is rebuilt into a T by that
 * delegate, while NewArray returns a T array of the requested size with every slot null.
 */
using System;

using Android.OS;

using Object = Java.Lang.Object;

namespace FENROBEX.Mobile.Core
{
    public sealed class GenericParcelableCreator<T> : Object, IParcelableCreator where T : Object
    {
        private readonly Func<Parcel, T> _createFunc;

        public GenericParcelableCreator(Func<Parcel, T> createFromParcelFunc)
        {
            _createFunc = createFromParcelFunc;
        }

        public Object CreateFromParcel(Parcel source)
        {
            return _createFunc(source);
        }

        public Object[] NewArray(int size)
        {
            return new T[size];
        }
    }
}
