// The AndroidX, Material and Play services stand-ins drive activity and view internals (lifecycle state,
// focus, inflation hooks) the way the real libraries reach into the platform.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Xamarin.AndroidX")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Xamarin.Google.Android.Material")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Xamarin.GooglePlayServices")]
