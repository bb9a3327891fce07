/*
 * Prepares and reads KSeF batch data. For sending, BuildZip packs the named invoice files into an
 * in-memory zip and measures it, EncryptAndSplit cuts those bytes into separately encrypted
 * numbered parts, and BuildOpenBatchRequest describes the whole zip and each part. The parts and
 * the request must use the same EncryptionData, because the request carries that data's
 * EncryptionInfo. OpenBatchAsync and CloseBatchAsync only pass through to the client. For exports,
 * the parts are downloaded, decrypted and joined in ordinal order, and UnzipAsync then reads the
 * joined zip as text files.
 */
using System.IO.Compression;
using System.Net;
using System.Text;
using KSeF.Client.Core.Interfaces.Clients;
using KSeF.Client.Core.Interfaces.Services;
using KSeF.Client.Core.Models.Invoices;
using KSeF.Client.Core.Models.Sessions;
using KSeF.Client.Core.Models.Sessions.BatchSession;

namespace ExternalAccountancy.KSeF_
{
    /// <summary>
    /// Helpers for batch sessions and invoice exports: the zip of invoices, its encrypted parts, the open request,
    /// and the download and decryption of an export package.
    /// </summary>
    public static class BatchUtils
    {
        /// <summary>
        /// Builds the zip in memory and returns its bytes with their size and hash (before encryption).
        /// </summary>
        public static (byte[] ZipBytes, FileMetadata Meta) BuildZip(
            IEnumerable<(string FileName, byte[] Content)> files,
            ICryptographyService cryptographyService)
        {
            using MemoryStream zipStream = new();
            // leaveOpen keeps zipStream usable after the archive is disposed. Disposing the
            // archive writes the zip's central directory, so ToArray must run after this block
            // ends, or the bytes would be an incomplete zip.
            using (ZipArchive archive = new(zipStream, ZipArchiveMode.Create, leaveOpen: true))
            {
                foreach ((string fileName, byte[] content) in files)
                {
                    using Stream entryStream = archive.CreateEntry(fileName, CompressionLevel.Optimal).Open();
                    entryStream.Write(content, 0, content.Length);
                }
            }

            byte[] zipBytes = zipStream.ToArray();
            // The metadata describes the unencrypted zip. BuildOpenBatchRequest puts it in
            // BatchFile, while each part carries the metadata of its own encrypted bytes.
            return (zipBytes, cryptographyService.GetMetaData(zipBytes));
        }

        /// <summary>
        /// Splits the zip into partCount parts of about equal size and encrypts each with the session key.
        /// </summary>
        public static List<BatchPartSendingInfo> EncryptAndSplit(
            byte[] zipBytes,
            EncryptionData encryption,
            ICryptographyService cryptographyService,
            int partCount)
        {
            if (encryption == null)
                throw new ArgumentNullException(nameof(encryption), "Brak danych szyfrujących sesji: wysyłka wymaga pełnego logowania (Authorize).");

            // The size is rounded up, so the last part is the shorter one and there may be fewer
            // parts than asked for. For example, 10 bytes in 3 parts gives a size of 4 and parts
            // of 4, 4 and 2 bytes. With 9 bytes in 4 parts, the size is 3 and only 3 parts are
            // made.
            int partSize = (int)Math.Ceiling((double)zipBytes.Length / partCount);
            List<BatchPartSendingInfo> result = new(partCount);
            // Ordinals start at 1 and rise with each part. Empty zip bytes give an empty list.
            for (int start = 0, ordinal = 1; start < zipBytes.Length; start += partSize, ordinal++)
            {
                byte[] part = zipBytes.Skip(start).Take(partSize).ToArray();
                // Every part is encrypted on its own with the same key and IV.
                // DownloadAndDecryptPackagePartsAsync likewise decrypts part by part.
                byte[] encrypted = cryptographyService.EncryptBytesWithAES256(part, encryption.CipherKey, encryption.CipherIv);
                result.Add(new BatchPartSendingInfo
                {
                    Data = encrypted,
                    OrdinalNumber = ordinal,
                    Metadata = cryptographyService.GetMetaData(encrypted)
                });
            }
            return result;
        }

        public static OpenBatchSessionRequest BuildOpenBatchRequest(
            FileMetadata zipMeta,
            EncryptionData encryption,
            IEnumerable<BatchPartSendingInfo> encryptedParts,
            SystemCode systemCode,
            string schemaVersion,
            string value)
        {
            // Sizes and hashes of the whole file come from the plain zip, and those of the parts
            // come from their encrypted bytes. Parts appear in the order encryptedParts gives
            // them.
            return new OpenBatchSessionRequest
            {
                FormCode = new FormCode { SystemCode = SystemCodeHelper.GetSystemCode(systemCode), SchemaVersion = schemaVersion, Value = value },
                BatchFile = new BatchFileInfo
                {
                    FileSize = zipMeta.FileSize,
                    FileHash = zipMeta.HashSHA,
                    FileParts = encryptedParts.Select(p => new BatchFilePartInfo
                    {
                        OrdinalNumber = p.OrdinalNumber,
                        FileSize = p.Metadata.FileSize,
                        FileHash = p.Metadata.HashSHA
                    }).ToList()
                },
                Encryption = encryption.EncryptionInfo
            };
        }

        public static Task<OpenBatchSessionResponse> OpenBatchAsync(
            IKSeFClient client,
            OpenBatchSessionRequest openReq,
            string accessToken)
            => client.OpenBatchSessionAsync(openReq, accessToken);

        public static Task CloseBatchAsync(
            IKSeFClient client,
            string sessionReferenceNumber,
            string accessToken)
            => client.CloseBatchSessionAsync(sessionReferenceNumber, accessToken);

        /// <summary>
        /// Downloads the package's parts in order, decrypts each with the export's key and joins them into one stream
        /// (positioned at its start).
        /// </summary>
        public static async Task<MemoryStream> DownloadAndDecryptPackagePartsAsync(
            IEnumerable<InvoiceExportPackagePart> parts,
            EncryptionData encryptionData,
            ICryptographyService crypto,
            Func<WebClient> webClientFactory,
            CancellationToken cancellationToken)
        {
            MemoryStream decryptedStream = new();
            // Sorting by OrdinalNumber joins the decrypted pieces in the order they were split,
            // whatever order the package lists them in.
            foreach (InvoiceExportPackagePart part in parts.OrderBy(p => p.OrdinalNumber))
            {
                // Cancellation is checked before each part, because the download call itself takes
                // no token.
                cancellationToken.ThrowIfCancellationRequested();
                using WebClient webClient = webClientFactory?.Invoke() ?? new WebClient();
                byte[] encryptedBytes = await webClient.DownloadDataTaskAsync(part.Url).ConfigureAwait(false);
                byte[] decryptedBytes = crypto.DecryptBytesWithAES256(encryptedBytes, encryptionData.CipherKey, encryptionData.CipherIv);
                await decryptedStream.WriteAsync(decryptedBytes, 0, decryptedBytes.Length, cancellationToken).ConfigureAwait(false);
            }

            // Rewinding lets the caller, for example UnzipAsync, read from the first byte.
            decryptedStream.Position = 0;
            return decryptedStream;
        }

        /// <summary>
        /// Reads every file of the zip as UTF-8 text, keyed by its name.
        /// </summary>
        public static async Task<Dictionary<string, string>> UnzipAsync(
            Stream zipStream,
            CancellationToken cancellationToken)
        {
            // Keys ignore case. Entry.Name has no folder, so two entries with the same name in
            // different folders collide, and the later one overwrites the earlier.
            Dictionary<string, string> files = new(StringComparer.OrdinalIgnoreCase);
            using ZipArchive archive = new(zipStream, ZipArchiveMode.Read, leaveOpen: true);
            // Entries whose Name is empty are folders and are skipped.
            foreach (ZipArchiveEntry entry in archive.Entries.Where(e => !string.IsNullOrWhiteSpace(e.Name)))
            {
                using StreamReader reader = new(entry.Open(), Encoding.UTF8, detectEncodingFromByteOrderMarks: true);
                files[entry.Name] = await reader.ReadToEndAsync(cancellationToken).ConfigureAwait(false);
            }
            return files;
        }
    }
}
