/*
 * Plain data shapes for an S3 settings reply: AwsDetail pairs a status code with an
 * AwsDetailResponse that holds region, bucket, host, key fields and image paths per category.
 */
namespace ValleRo
{
	public class AwsImagesPath
	{
		public string user_profile{ get; set; }
		public string events { get; set; }
		public string groups { get; set; }
		public string interests { get; set; }
	}

	public class AwsDetailResponse
	{
		public string aws_access_key { get;set;}
		public string s3_region { get;set;}
		public string s3_bucket {get;set;}
		public string s3_host {get;set;}
		public string aws_secret_key {get;set;}
		public AwsImagesPath images_path{ get; set; }
	}
	public class AwsDetail
	{
		public AwsDetailResponse response { get; set; }
		public int status{ get; set; }
	}

}
