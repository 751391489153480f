// Stands in for Android.Database.ICursor: the rows a content provider query answers (ContentResolver.Query).
namespace Android.Database {
    public interface ICursor {
        bool MoveToFirst();

        string GetString(int columnIndex);

        void Close();
    }
}
