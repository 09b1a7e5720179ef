// The file library: folders, their files, and file downloads.
using System.Text;

namespace ApiServer;

public static class FileEndpoints
{
    public static void Map(RouteGroupBuilder secured)
    {
        secured.MapGet("FileManagement/folders", (Store store) =>
            store.Folders.OrderBy(f => f.FullName).Select(f => new { f.FolderId, f.FullName, f.ParentId }));

        secured.MapGet("FileManagement/folders/{folderId:int}/files", (int folderId, Store store) =>
        {
            if (store.Folders.All(f => f.FolderId != folderId))
            {
                throw ApiException.NotFound($"Folder {folderId} was not found.");
            }
            return store.Files.Where(f => f.FolderId == folderId).OrderBy(f => f.FileName)
                .Select(f => new { f.FileId, f.FileName, f.FolderId, f.UploadDate });
        });

        secured.MapGet("FileManagement/files/{fileId:int}/download", (int fileId, Store store) =>
        {
            var file = store.Files.FirstOrDefault(f => f.FileId == fileId);
            if (file?.Content == null)
            {
                throw ApiException.NotFound($"File {fileId} was not found.");
            }
            return Path.GetExtension(file.FileName).ToLowerInvariant() == ".pdf"
                ? Results.File(Pdf.Build(Path.GetFileNameWithoutExtension(file.FileName), file.Content.Split('\n')),
                    "application/pdf", file.FileName)
                : Results.File(Encoding.UTF8.GetBytes(file.Content), "text/plain; charset=utf-8", file.FileName);
        });
    }
}
