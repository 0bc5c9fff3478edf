# Prints the accounts whose name contains user: a local one as COMPUTER\name, a domain one as its
# plain account name.
param(
    [string]$user
)

Get-WmiObject -Class Win32_UserAccount -Filter "LocalAccount=True AND Name LIKE '%$user%'" -ErrorAction SilentlyContinue |
    ForEach-Object { $_.Caption }

try {
    $searcher = New-Object System.DirectoryServices.DirectorySearcher("(&(objectCategory=person)(objectClass=user)(sAMAccountName=*$user*))")
    $searcher.FindAll() | ForEach-Object { $_.Properties["samaccountname"][0] }
}
catch {
}
