/*
 * One file to send in a multipart form upload (see HttpUploadHelper): the file on disk, the form
 * field it goes in and its content type.
 */
namespace ZalleDor
{
    class UploadFile
    {
        public string FileName;
        public string FieldName;
        public string ContentType;

        public UploadFile(string fileName, string fieldName, string contentType)
        {
            FileName = fileName;
            FieldName = fieldName;
            ContentType = contentType;
        }
    }
}
