// SelectInterestPage.cs names ResponseData<T> without importing NSServiceManager.
global using NSServiceManager;
