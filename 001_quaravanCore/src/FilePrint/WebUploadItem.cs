/*
 * Holds one upload: the file's name, its path on disk, the target user and queue, and the creator
 * type. The properties are set only by the constructor, and WebUploadHandler reads them to print
 * the file and then delete it.
 */
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.FilePrint
{
    public class WebUploadItem
    {
        public string Filename { get; private set; }
        public string UniqueFilepath { get; private set; }

        public IQueue Queue { get; private set; }
        public IUser User { get; private set; }
        public CreatorType CreatorType { get; private set; }

        public WebUploadItem(string filename, string uniqueFilepath, IUser user, IQueue queue, CreatorType creatorType)
        {
            Filename = filename;
            UniqueFilepath = uniqueFilepath;
            User = user;
            Queue = queue;
            CreatorType = creatorType;
        }
    }
}
