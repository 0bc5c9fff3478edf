# Prints "Yes" when user and pass are valid credentials in the context (Machine or Domain), else "No".
param(
    [string]$user,
    [string]$pass,
    [string]$context
)

try {
    Add-Type -AssemblyName System.DirectoryServices.AccountManagement
    $contextType = [System.DirectoryServices.AccountManagement.ContextType]$context
    $principalContext = New-Object System.DirectoryServices.AccountManagement.PrincipalContext($contextType)
    if ($principalContext.ValidateCredentials($user, $pass)) { "Yes" } else { "No" }
}
catch {
    "No"
}
