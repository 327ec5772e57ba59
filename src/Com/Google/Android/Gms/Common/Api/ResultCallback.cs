/*
 * Callback contract whose onResult receives a value of any Result-implementing type R.
 */
namespace Com.Google.Android.Gms.Common.Api {
    public interface ResultCallback<R> where R : Result {
        void onResult(R result);
    }
}
