/*
 * Declares compression of one named file into a named archive file.
 */
namespace NLog.Targets
{
    public interface IFileCompressor
    {
        void CompressFile(string fileName, string archiveFileName);
    }
}
