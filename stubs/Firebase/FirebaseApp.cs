// Stand-in for Firebase's FirebaseApp: answers as a machine without Google Play services, so Firebase never becomes available.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        public string Name
        {
            get { return "[DEFAULT]"; }
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.UnavailableOther);
        }
    }
}
