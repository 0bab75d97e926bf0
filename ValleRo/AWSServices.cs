/*
 * Uploads image streams to an S3 bucket and deletes objects from it. Every call reads the region,
 * access key, secret key and bucket from App.AWSCurrentDetails.response and builds a new S3 client
 * from them. Both methods return false for a null or empty argument or a TaskCanceledException,
 * and let any other exception reach the caller.
 */
using System;
using System.Threading.Tasks;

using System.IO;

using Amazon.S3;
using Amazon.S3.Model;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Auth;
using Xamarin.Forms;
using Amazon.S3.Transfer;

namespace ValleRo
{
    public class AWSServices
    {
        private readonly HttpClient client;

        /// <summary>
        /// On iOS a default HttpClient is used, and on other platforms ModernHttpClient's native
        /// handler. Responses are buffered up to 256000 bytes.
        /// </summary>
        public AWSServices()
        {
            // Set HttpClient Instance.
            client = Device.OS == TargetPlatform.iOS ? new HttpClient() : new HttpClient(new ModernHttpClient.NativeMessageHandler());
            // Limit the response buffer size to 256K.
            client.MaxResponseContentBufferSize = 256000;
        }

        /// <summary>
        /// The object key is always folderName, a slash, fileName and ".png", so folder "photos"
        /// and file "a1" give "photos/a1.png". A null folderName concatenates as empty and gives
        /// "/a1.png". The object is stored with a public-read ACL.
        /// </summary>
        public async Task<bool> UploadAWSFile(Stream imageStream, string folderName, string fileName)
        {
            try
            {
                if (imageStream != null && !string.IsNullOrEmpty(fileName))
                {
                    // This local client hides the field of the same name for the rest of the
                    // method.
                    IAmazonS3 client;
                    TransferUtility utility;
                    TransferUtilityUploadRequest request;

                    var regionEndpoint = Amazon.RegionEndpoint.GetBySystemName(App.AWSCurrentDetails.response.s3_region);
                    client = new AmazonS3Client(App.AWSCurrentDetails.response.aws_access_key, App.AWSCurrentDetails.response.aws_secret_key, regionEndpoint);
                    request = new TransferUtilityUploadRequest()
                    {
                        BucketName = App.AWSCurrentDetails.response.s3_bucket,
                        InputStream = imageStream,
                        Key = folderName + "/" + fileName + ".png",
                        CannedACL = S3CannedACL.PublicRead,
                    };

                    utility = new TransferUtility(client);
                    await utility.UploadAsync(request);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (TaskCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// The filename is used as the whole key, so a file uploaded above is deleted by passing
        /// "photos/a1.png", not "a1".
        /// </summary>
        public async Task<bool> DeleteAWSFile(string filename)
        {
            try
            {
                if (!string.IsNullOrEmpty(filename))
                {

                    var regionEndpoint = Amazon.RegionEndpoint.GetBySystemName(App.AWSCurrentDetails.response.s3_region);
                    IAmazonS3 s3Client = new AmazonS3Client(App.AWSCurrentDetails.response.aws_access_key, App.AWSCurrentDetails.response.aws_secret_key, regionEndpoint);

                    DeleteObjectRequest request = new DeleteObjectRequest();
                    request.BucketName = App.AWSCurrentDetails.response.s3_bucket;
                    request.Key = filename;

                    await s3Client.DeleteObjectAsync(request);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (TaskCanceledException)
            {
                return false;
            }
        }
    }
}
